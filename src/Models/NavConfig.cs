/*
 * Sets nav graph generation parameters: global defaults plus nullable per-map overrides keyed by
 * map file name with a case-insensitive comparer. Any override left null falls back to the
 * matching default.
 */
using System.Collections.Generic;

namespace Client.Models
{
    public sealed class NavConfig
    {
        public int DefaultStride { get; set; } = 6;
        public int DefaultConnectRadius { get; set; } = 10;
        public bool RegenerateOnLoad { get; set; } = false;
        public Dictionary<string, NavConfigMap> Maps { get; set; } = new Dictionary<string, NavConfigMap>(System.StringComparer.OrdinalIgnoreCase);
    }

    public sealed class NavConfigMap
    {
        public int? Stride { get; set; }
        public int? ConnectRadius { get; set; }
        public bool? RegenerateOnLoad { get; set; }
    }
}
