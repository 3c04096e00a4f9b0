/*
 * Enumerations for the game data and the character's data, declared over two blocks of the same
 * namespace. Each enum's zero value is its first member, so that member is what an unset field or
 * a fresh object holds. In these blocks only UserItemFlags, with its powers of two, is meant to be
 * combined.
 */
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

namespace Library
{
    public enum ItemType
    {
        Nothing,
        Weapon,
        Armour,
        Helmet,
        Necklace,
        Bracelet,
        Ring,
        Shoes,
        Shield,
        Transform,
        Hook,
        Float,
        Bait,
        Finder,
        Reel,
        Pole,
        Awakening,
        Fashion,
        Potion,
        Scroll,
        HorseFeed,
        Grabber,
        AwakeningChance,
        AwakeningFree,
        PetEgg,
        Tool,
        Component,
        Gem,
        EffectToken,
        WingToken,
        Costume,
        Amulet,
    }

    /// <summary>An item's grade, lowest first.</summary>
    public enum Rarity
    {
        /// <summary>
        /// Order matters: the forge promotes by adding 1 and prices a grade as (value + 1) * 10, so
        /// Common is 10, Superior 20, Elite 30 and Legendary 40. Legendary + 1 is not defined,
        /// which ends promotion there.
        /// </summary>
        Common,
        Superior,
        Elite,
        Legendary,
    }

    public enum RequiredClass
    {
        All,
        Warrior,
        Wizard,
        Taoist,
        Assassin,
    }

    public enum RequiredGender
    {
        None,
        Male,
        Female,
    }

    public enum RequiredType
    {
        Level,
    }

    [System.Flags]
    public enum UserItemFlags
    {
        /// <summary>
        /// Locked | Expirable is 3; since an item may hold several flags, test one with a bitwise
        /// and.
        /// </summary>
        None = 0,
        Locked = 1,
        Expirable = 2,
        Worthless = 4,
    }

    public enum ItemEffect
    {
        None,
        Gold,
        SpeedTonic,
        FortuneTonic,
        StrengthTonic,
        /// <summary>
        /// BrimetixSpirit and BrimetixSteel are the values the forge helper's IsSpirit and IsSteel
        /// look for.
        /// </summary>
        BrimetixSpirit,
        BrimetixSteel,
    }

    public enum Currency
    {
        Gold,
        GameGold,
        HuntGold,
    }

    public enum GridType
    {
        None,
        Inventory,
        ConsumableInventory,
        Inspect,
        HeroPathShop,
        BrimetixDismantle,
        BrimetixPromoteEquipment,
        BrimetixPromoteSpirit,
        BrimetixPromoteSteel,
    }

    public enum AchievementType
    {
        Kill,
        Level,
    }

    public enum HeroManagementAction
    {
        Create,
        Summon,
        Despawn,
        Dismiss,
    }

    public enum MonsterImage
    {
        None,
        OmaWarrior,
        OmaKing,
        Deer,
        Hen,
        Sheep,
    }

    public enum EquipmentSlot
    {
        Weapon,
        Armour,
        Necklace,
        BraceletL,
        BraceletR,
        RingL,
        RingR,
    }

    public enum MilestoneGrade
    {
        Normal,
        Elite,
        Exceptional,
    }

    public enum MarketPlaceStoreSort
    {
        /// <summary>
        /// Each Description attribute holds a readable label with spaces and symbols that the
        /// member name cannot carry.
        /// </summary>
        [System.ComponentModel.Description("Name A-Z")]
        NameAZ,
        [System.ComponentModel.Description("Price High-Low")]
        PriceHighLow,
        [System.ComponentModel.Description("Price Low-High")]
        PriceLowHigh,
        [System.ComponentModel.Description("Favourites")]
        FavouriteFirst,
    }

    public enum WeeklyChallengeType
    {
        KillMonsters,
        GainExperience,
        CompleteQuests,
        EarnHuntGold,
    }

    public enum ObjectType
    {
        None,
        Player,
        NPC,
        Monster,
    }

    public enum MirDirection
    {
        /// <summary>
        /// Members run clockwise from Up in eight steps, so a direction's value plus 4, modulo 8,
        /// gives the opposite one: Right (2) becomes Left (6).
        /// </summary>
        Up,
        UpRight,
        Right,
        DownRight,
        Down,
        DownLeft,
        Left,
        UpLeft,
    }

    public enum MirAction
    {
        Standing,
        Moving,
        Attack,
        Spell,
    }

    public enum MagicType
    {
        None,
        Heal,
        FireBall,
        ThunderBolt,
    }
}
