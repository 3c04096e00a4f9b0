using System.ComponentModel;
using System.Reflection;

namespace Library
{
    public enum Stat
    {
        [Description("Health")]
        HP,
        [Description("Mana")]
        MP,
    }

    public sealed class Stats
    {
        /// <summary>The stat's display name, or null when it has none.</summary>
        public static string GetName(Stat stat)
        {
            return typeof(Stat).GetField(stat.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description;
        }
    }
}
