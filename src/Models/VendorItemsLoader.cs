/*
 * Describes the vendors of each map, with their position and the items to sell there, and loads
 * them from <map file>.vendors.json. The loader tries several directories and three casings of the
 * file name, and the first file that exists is used. A successful parse is cached per map file
 * name for five minutes, measured with CEnvir.Now. Failed loads are not cached, so the next call
 * searches the disk again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Library.SystemModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Client.Models
{
    // JSON item for selling a specific item at a vendor
    public sealed class VendorItem
    {
        // Which item to sell, by Name or Regex.
        public string Name { get; set; }
        public string Regex { get; set; }

        public int? Index { get; set; }
    }

    public sealed class VendorEntry
    {
        /// <summary>
        /// ObjectID is nullable, so entries written by hand can identify a vendor by name and
        /// position only.
        /// </summary>
        public string NpcName { get; set; }
        public int? ObjectID { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public List<VendorItem> Items { get; set; } = new List<VendorItem>();
        [JsonIgnore]
        public System.Drawing.Point Location => new System.Drawing.Point(X, Y);
    }

    public sealed class VendorMapFile
    {
        public string MapFile { get; set; }
        public List<VendorEntry> Vendors { get; set; } = new List<VendorEntry>();
    }

    public static class VendorLoader
    {
        public static VendorMapFile LoadForCurrentMap()
        {
            var map = GameScene.Game?.MapControl?.MapInfo;
            if (map == null)
            {
                return null;
            }

            // Check cache first
            if (_cache.ContainsKey(map.FileName))
            {
                // The entry is returned while it is less than five minutes old. At five minutes or
                // older it is evicted and the file is read again.
                var cachedResult = _cache[map.FileName];
                var cacheTime = _cacheTime[map.FileName];
                
                // Check if cache is still valid
                if (CEnvir.Now - cacheTime < _cacheExpiry)
                {
                    return cachedResult;
                }
                else
                {
                    // Both dictionaries are cleared together, so a failed reload afterwards leaves
                    // no cache entry for this map.
                    _cache.Remove(map.FileName);
                    _cacheTime.Remove(map.FileName);
                }
            }

            // Search multiple directories and filename variants, so it works regardless of CWD or OS case-sensitivity
            var searchDirs = new[]
            {
                @".\Data\Vendors",
                "Data\\Vendors",
                System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "Vendors"),
                System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Data", "Vendors")
            };

            // On a case-insensitive file system all three names can find the same file.
            // Directories are tried in order, and within each directory the names are tried in
            // order.
            var candidateNames = new[]
            {
                map.FileName.ToLower() + ".vendors.json",
                map.FileName.ToUpper() + ".vendors.json",
                map.FileName + ".vendors.json"
            };

            string foundPath = null;
            foreach (var dir in searchDirs)
            {
                foreach (var name in candidateNames)
                {
                    var testPath = System.IO.Path.Combine(dir, name);
                    if (System.IO.File.Exists(testPath))
                    {
                        foundPath = testPath;
                        // This leaves only the inner name loop. The check after the loop stops the
                        // directory loop.
                        break;
                    }
                }
                if (foundPath != null) break;
            }

            if (foundPath == null)
            {
                return null;
            }

            try
            {
                var json = System.IO.File.ReadAllText(foundPath);

                // quick validation of JSON shape
                try
                {
                    // Untyped parse used as an early check: malformed JSON returns null here
                    // before the typed parse runs.
                    JsonConvert.DeserializeObject(json);
                }
                catch (System.Exception)
                {
                    return null;
                }

                var result = JsonConvert.DeserializeObject<VendorMapFile>(json);
                if (result == null)
                {
                    // A file containing only the JSON literal null parses without error but gives
                    // no object, and nothing is cached.
                    return null;
                }

                // cache the result
                _cache[map.FileName] = result;
                // The timestamp is set only on success, so the five-minute window starts from the
                // last good load.
                _cacheTime[map.FileName] = CEnvir.Now;
                return result;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        // Cache vendor data by map filename to avoid repeated disk I/O
        private static Dictionary<string, VendorMapFile> _cache = new Dictionary<string, VendorMapFile>();
        /// <summary>
        /// Keyed by map file name with the default case-sensitive comparer. The entries are added
        /// and removed in step with _cache.
        /// </summary>
        private static Dictionary<string, DateTime> _cacheTime = new Dictionary<string, DateTime>();
        private static readonly TimeSpan _cacheExpiry = TimeSpan.FromMinutes(5); // Cache for 5 minutes
    }
}
