using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Library
{
    public enum Stat
    {
        [Description("Health")]
        HP,
        [Description("Mana")]
        MP,
        [Description("DC")]
        MinimumDC,
        [Description("DC")]
        MaximumDC,
        [Description("AC")]
        MinimumAC,
        [Description("AC")]
        MaximumAC,
        [Description("MC")]
        MinimumMC,
        [Description("MC")]
        MaximumMC,
        [Description("SC")]
        MinimumSC,
        [Description("SC")]
        MaximumSC,
        [Description("MR")]
        MinimumMR,
        [Description("MR")]
        MaximumMR,
    }

    /// <summary>An amount for each of some stats; a stat it does not hold reads 0.</summary>
    public sealed class Stats
    {
        public Dictionary<Stat, int> Values { get; set; } = new Dictionary<Stat, int>();

        public Stats() { }

        public Stats(Stats copy)
        {
            Values = new Dictionary<Stat, int>(copy.Values);
        }

        public int this[Stat stat]
        {
            get => Values.TryGetValue(stat, out int value) ? value : 0;
            set => Values[stat] = value;
        }

        /// <summary>The sum of the amounts (a character's spent paragon points).</summary>
        [JsonIgnore]
        public int Count => Values.Values.Sum();

        /// <summary>The stat's display name, or null when it has none.</summary>
        public static string GetName(Stat stat)
        {
            return typeof(Stat).GetField(stat.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description;
        }
    }
}
