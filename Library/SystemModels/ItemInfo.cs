using System.Linq;
using MirDB;
using Newtonsoft.Json;

namespace Library.SystemModels
{
    /// <summary>An item of the game data.</summary>
    public sealed class ItemInfo : DBObject
    {
        public string ItemName { get; set; }
        public ItemType ItemType { get; set; }
        public int StackSize { get; set; } = 1;
        public ItemEffect Effect { get; set; }
    }

    /// <summary>An entry of the game store: the item (by its index in the game data), its prices, its comma-separated tags, and the seconds it lasts (0: for ever).</summary>
    public sealed class StoreInfo : DBObject
    {
        public int ItemIndex { get; set; }
        [JsonIgnore]
        public ItemInfo Item => Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == ItemIndex);
        public int Price { get; set; }
        public int HuntGoldPrice { get; set; }
        public string Filter { get; set; }
        public bool Available { get; set; }
        public int Duration { get; set; }
    }
}
