namespace Client.Envir
{
    public enum LibraryFile
    {
        GameInter,
        Interface1,
        Prguse2,
        DragonRepairC,
    }

    public enum ImageType
    {
        Image,
    }

    /// <summary>
    /// An art library. The art files are not shipped: <see cref="CEnvir.LibraryList"/> holds one empty library a file, which
    /// has no image, and image controls are drawn as blank placeholders.
    /// </summary>
    public sealed class MirLibrary
    {
        public MirImage CreateImage(int index, ImageType type) => null;

        public System.Drawing.Size GetSize(int index) => System.Drawing.Size.Empty;

        public void Draw(int index, int x, int y, System.Drawing.Color colour, bool useOffset, float opacity, ImageType type) { }
    }

    /// <summary>One image of an art library.</summary>
    public sealed class MirImage
    {
        public object Image { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
