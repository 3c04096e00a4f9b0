namespace Client.Envir
{
    public enum LibraryFile
    {
        GameInter,
        Interface1,
        Prguse2,
        DragonRepairC,
    }

    /// <summary>
    /// An art library. The art files are not shipped, so <see cref="CEnvir.LibraryList"/> holds none and images are drawn as blank placeholders.
    /// </summary>
    public sealed class MirLibrary
    {
    }
}
