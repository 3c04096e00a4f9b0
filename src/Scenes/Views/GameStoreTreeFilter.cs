using Library;

namespace Client.Scenes.Views
{
    public enum GameStoreCategory
    {
        AllItems,
        Favourites,
        NewItems,
        Equipment,
        Consumables,
        Cosmetics,
        Other,
    }

    /// <summary>What a folder of the game store's tree lists: a category, or one item type, or the entries with a tag (or with any tag).</summary>
    public sealed class GameStoreTreeFilter
    {
        public GameStoreCategory Category { get; }
        public ItemType? ItemType { get; }
        public string StoreFilter { get; }
        public bool RequiresStoreFilter { get; }

        public GameStoreTreeFilter(GameStoreCategory category, ItemType? itemType = null, string storeFilter = null, bool requiresStoreFilter = false)
        {
            Category = category;
            ItemType = itemType;
            StoreFilter = storeFilter;
            RequiresStoreFilter = requiresStoreFilter;
        }
    }
}
