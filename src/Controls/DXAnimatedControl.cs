using System;

namespace Client.Controls
{
    /// <summary>
    /// An image that runs through FrameCount frames of its library from BaseIndex, one per AnimationDelay. The art files
    /// are not shipped, so the renderer's stand-in draws it as a blank placeholder like any image.
    /// </summary>
    public class DXAnimatedControl : DXImageControl
    {
        public bool Loop { get; set; }
        public int BaseIndex { get; set; }
        public int FrameCount { get; set; }
        public TimeSpan AnimationDelay { get; set; }
    }
}
