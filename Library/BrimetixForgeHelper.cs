using System;
using Library.SystemModels;

namespace Library
{
    /// <summary>
    /// The rules of Brimetix's forge. Equipment is promoted one grade at a time with Brimetix spirit, either one spirit of
    /// the next grade or twenty of its own grade, and one Brimetix steel of its own grade whose points reach the
    /// equipment's promote points.
    /// </summary>
    public static class BrimetixForgeHelper
    {
        public const int BulkSpiritCount = 20;

        public static bool IsSpirit(ItemInfo info) => info?.Effect == ItemEffect.BrimetixSpirit;

        public static bool IsSteel(ItemInfo info) => info?.Effect == ItemEffect.BrimetixSteel;

        /// <summary>The grade the steel and the bulk spirit must be of: the equipment's own.</summary>
        public static Rarity GetEffectiveEquipmentRarity(ItemInfo equipment) => equipment?.Rarity ?? Rarity.Common;

        /// <summary>The grade a promote leads to, or null at the highest.</summary>
        public static Rarity? GetNextRarity(ItemInfo equipment)
        {
            Rarity current = GetEffectiveEquipmentRarity(equipment);
            return Enum.IsDefined(typeof(Rarity), current + 1) ? current + 1 : (Rarity?)null;
        }

        public static bool CanSpiritPromote(ItemInfo equipment, Rarity spiritRarity) =>
            GetNextRarity(equipment) != null && (spiritRarity == GetNextRarity(equipment) || spiritRarity == GetEffectiveEquipmentRarity(equipment));

        /// <summary>How much of the spirit a promote takes: 1 of the next grade, 20 of the equipment's own, else none.</summary>
        public static int GetSpiritLinkCount(ItemInfo equipment, Rarity spiritRarity, long available) =>
            !CanSpiritPromote(equipment, spiritRarity) ? 0 : spiritRarity == GetNextRarity(equipment) ? 1 : BulkSpiritCount;

        /// <summary>The points a grade is worth: 10 for Common, 10 more for each grade above.</summary>
        public static int GetPromotePoints(Rarity rarity) => ((int)rarity + 1) * 10;

        public static int GetPromotePoints(ItemInfo equipment) => GetPromotePoints(GetEffectiveEquipmentRarity(equipment));
    }
}
