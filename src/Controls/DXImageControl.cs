using Client.Envir;

namespace Client.Controls
{
    /// <summary>
    /// An image from an art library. The art files are not shipped, so the renderer's stand-in draws a blank placeholder of the control's size.
    /// </summary>
    public class DXImageControl : DXControl
    {
        public LibraryFile LibraryFile { get; set; }
        public int Index { get; set; }

        public MirLibrary Library => CEnvir.LibraryList.TryGetValue(LibraryFile, out MirLibrary library) ? library : null;
    }
}
