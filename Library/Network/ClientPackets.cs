namespace Library.Network.ClientPackets
{
    /// <summary>Asks for the help categories; answered with S.HelpInfo.</summary>
    public sealed class HelpRequestInfo : Packet
    {
    }

    /// <summary>Asks for the calendar events; answered with S.CalendarInfo.</summary>
    public sealed class CalendarRequestInfo : Packet
    {
    }
}
