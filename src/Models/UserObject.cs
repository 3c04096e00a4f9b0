using System;
using System.Collections.Generic;
using Library;
using Library.SystemModels;

namespace Client.Models
{
    public sealed class UserObject : MapObject
    {
        public MirClass Class { get; set; }
        public int Level { get; set; }
        public long Gold { get; set; }
        public long HuntGold { get; set; }
        public long GameGold { get; set; }
        public int ParagonLevel { get; set; }
        /// <summary>The paragon points spent on each stat; Count is all the points spent.</summary>
        public Stats ParagonSpentStats { get; set; } = new Stats();
        public bool CanUseAdminTools { get; set; }
        public GrandCompany GrandCompany { get; set; }
        public int CompanyRank { get; set; }
        /// <summary>Company seals.</summary>
        public long Company { get; set; }

        public Dictionary<MagicInfo, ClientUserMagic> Magics { get; } = new Dictionary<MagicInfo, ClientUserMagic>();
        public int CurrentHP { get; set; }
        public int CurrentMP { get; set; }
        public Stats Stats { get; set; } = new Stats();
        public DateTime NextMagicTime { get; set; }
        /// <summary>The spell to cast next, and the cast's action, set by auto-hunt.</summary>
        public MagicType MagicType { get; set; }
        public ObjectAction MagicAction { get; set; }
    }
}
