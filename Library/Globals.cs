using System.IO;
using MirDB;

namespace Library
{
    /// <summary>The game data, loaded from one file that client and server share (Data/GameData.json).</summary>
    public static class Globals
    {
        public static DBCollection<ClientHelpCategory> HelpCategoryList = new DBCollection<ClientHelpCategory>();
        public static DBCollection<ClientWorldEventInfo> WorldEventInfoList = new DBCollection<ClientWorldEventInfo>();
        public static DBCollection<ClientCalendarEventInfo> CalendarEventInfoList = new DBCollection<ClientCalendarEventInfo>();

        public static string DataFile => Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "GameData.json");

        public static void Load(string fileName)
        {
            Session session = new Session(fileName);
            HelpCategoryList = session.GetCollection<ClientHelpCategory>();
            WorldEventInfoList = session.GetCollection<ClientWorldEventInfo>();
            CalendarEventInfoList = session.GetCollection<ClientCalendarEventInfo>();
        }
    }
}
