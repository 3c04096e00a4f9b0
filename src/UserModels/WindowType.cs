/*
 * Lists window kinds and defines the settings row that keeps one window's place and size in the
 * session file.
 */
using System.Drawing;
using MirDB;

namespace Client.UserModels
{
    public enum WindowType
    {
        /// <summary>
        /// Dialogs that override Type with None use this value.
        /// </summary>
        None,
        AchievementBox,
        BeastmasterPetBox,
        CalendarBox,
        CodexBox,
        CompanionDispatchBox,
        ContractBoardBox,
        CraftingBox,
        DailyLoginBox,
        GameStoreBox,
        HelpBox,
        HeroManagementBox,
        HeroPathBox,
        HuntLogBox,
        ProfessionBox,
        SeasonPassBox,
        ServerUpdatesBox,
        TripleTriad,
        VortexDialog,
        WardrobeBox,
        WeeklyChallengeBox,
        WorldEventTrackerBox,
    }

    /// <summary>A window's saved place and size, kept in the client's settings file (CEnvir.Session).</summary>
    public sealed class WindowSetting : DBObject
    {
        /// <summary>
        /// The window kind that this saved place and size belong to.
        /// </summary>
        public WindowType Window { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public int Extra { get; set; }
        public int Extra2 { get; set; }
    }
}
