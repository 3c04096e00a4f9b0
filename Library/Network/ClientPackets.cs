namespace Library.Network.ClientPackets
{
    /// <summary>Asks for the help categories; answered with S.HelpInfo.</summary>
    public sealed class HelpRequestInfo : Packet
    {
    }
}
