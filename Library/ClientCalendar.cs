using System;
using System.Collections.Generic;
using MirDB;

namespace Library
{
    /// <summary>A calendar event of the game data: on one date, or on the same month and day every year when Recurring.</summary>
    public sealed class ClientCalendarEventInfo : DBObject
    {
        public string EventName { get; set; }
        public string Description { get; set; }
        public bool Recurring { get; set; }
        public int RecurringMonth { get; set; }
        public int RecurringDay { get; set; }
        public DateTime EventDate { get; set; }
        public List<ClientCalendarEventStat> Stats { get; set; }
    }

    public sealed class ClientCalendarEventStat
    {
        public Stat Stat { get; set; }
        public int Amount { get; set; }
    }
}
