using System;
using System.Linq;
using Library.SystemModels;
using Newtonsoft.Json;

namespace Library
{
    /// <summary>An item a character holds: which item of the game data (InfoIndex), how many, and where (Slot).</summary>
    public sealed class ClientUserItem
    {
        public int Index { get; set; }
        public int InfoIndex { get; set; }
        public long Count { get; set; }
        public int Slot { get; set; }
        public UserItemFlags Flags { get; set; }
        public TimeSpan ExpireTime { get; set; }

        private ItemInfo _info;
        [JsonIgnore]
        public ItemInfo Info
        {
            get => _info ?? (_info = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == InfoIndex));
            set
            {
                _info = value;
                InfoIndex = value?.Index ?? 0;
            }
        }

        public ClientUserItem() { }

        /// <summary>Takes the item's info from the game data again, by its InfoIndex.</summary>
        public void Complete()
        {
            _info = null;
        }

        public ClientUserItem(ItemInfo info, long count)
        {
            Info = info;
            Count = count;
        }
    }
}
