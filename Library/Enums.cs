namespace Library
{
    public enum MessageType
    {
        System,
        Hint,
    }

    public enum MirClass
    {
        Warrior,
        Wizard,
        Taoist,
        Assassin,
        BlueMage,
        Beastmaster,
    }
}
