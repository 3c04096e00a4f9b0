// The sound device's stand-in: the client's sounds are not shipped and no sound device is driven here, so playing and
// stopping a sound does nothing.
namespace Client.Envir
{
    public enum SoundIndex
    {
        Armoury,
    }

    public static class DXSoundManager
    {
        public static void Play(SoundIndex index) { }

        public static void Stop(SoundIndex index) { }
    }
}
