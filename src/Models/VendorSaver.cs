/*
 * Appends one vendor, with its name, object id and map position, to the current map's
 * Data\Vendors\<map file>.vendors.json and rewrites the file. The two overloads use the same
 * rules: one reads the values from an NPCObject, the other takes them directly. They return false
 * for no current map, a duplicate vendor or a failed write. Saved entries have an empty Items
 * list. VendorLoader's five-minute cache is not touched, so a load soon after a save can still
 * return the earlier data.
 */
using System.Drawing;
using System.IO;
using Newtonsoft.Json;
using Client.Scenes;
using Client.Scenes.Views;
using Client.Envir;
using Library.SystemModels;

namespace Client.Models
{
    public static class VendorSaver
    {
        public static bool SaveCurrentVendor(NPCObject npc)
        {
            var map = GameScene.Game?.MapControl?.MapInfo;
            // A null npc is rejected before any directory or file is created.
            if (map == null || npc == null) return false;

            // Directory under Data\Vendors with filename = map.FileName + ".vendors.json"
            var dir = ".\\Data\\Vendors";
            System.IO.Directory.CreateDirectory(dir);
            var path = System.IO.Path.Combine(dir, map.FileName + ".vendors.json");

            VendorMapFile mapFile = new VendorMapFile { MapFile = map.FileName };
            // An unreadable or unparsable file is replaced by a fresh map file holding only this
            // vendor.
            if (System.IO.File.Exists(path))
            {
                try
                {
                    var json = System.IO.File.ReadAllText(path);
                    var existing = Newtonsoft.Json.JsonConvert.DeserializeObject<VendorMapFile>(json);
                    if (existing != null) mapFile = existing;
                }
                catch { /* ignore and overwrite */ }
            }

            // Avoid duplicates: same ObjectID or same name+location
            foreach (var v in mapFile.Vendors)
            {
                // A vendor counts as a duplicate either by a matching ObjectID, or by a non-empty
                // stored name equal to the NPC's name at the same X and Y. For example, an id
                // match blocks the save even if the NPC has moved.
                if (v.ObjectID.HasValue && v.ObjectID.Value == npc.ObjectID) return false;
                if (!string.IsNullOrEmpty(v.NpcName) && v.NpcName == npc.Name && v.X == npc.CurrentLocation.X && v.Y == npc.CurrentLocation.Y) return false;
            }

            mapFile.Vendors.Add(new VendorEntry
            {
                NpcName = npc.Name,
                ObjectID = (int)npc.ObjectID,
                X = npc.CurrentLocation.X,
                Y = npc.CurrentLocation.Y
            });

            // The whole file is written again. Existing vendors and their Items are kept, because
            // mapFile was loaded from the file.
            try
            {
                var outJson = Newtonsoft.Json.JsonConvert.SerializeObject(mapFile, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText(path, outJson);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Overload taking the vendor's name, object id and location directly
        public static bool SaveCurrentVendor(string name, uint objectId, Point location)
        {
            var map = GameScene.Game?.MapControl?.MapInfo;
            if (map == null) return false;

            // Directory under Data\Vendors with filename = map.FileName + ".vendors.json"
            var dir = ".\\Data\\Vendors";
            System.IO.Directory.CreateDirectory(dir);
            var path = System.IO.Path.Combine(dir, map.FileName + ".vendors.json");

            VendorMapFile mapFile = new VendorMapFile { MapFile = map.FileName };
            if (System.IO.File.Exists(path))
            {
                try
                {
                    var json = System.IO.File.ReadAllText(path);
                    var existing = Newtonsoft.Json.JsonConvert.DeserializeObject<VendorMapFile>(json);
                    if (existing != null) mapFile = existing;
                }
                catch { /* ignore and overwrite */ }
            }

            // Avoid duplicates: same ObjectID or same name+location
            foreach (var v in mapFile.Vendors)
            {
                if (v.ObjectID.HasValue && v.ObjectID.Value == (int)objectId) return false;
                // Name and position must both match. An entry without a stored name can only match
                // by ObjectID.
                if (!string.IsNullOrEmpty(v.NpcName) && v.NpcName == name && v.X == location.X && v.Y == location.Y) return false;
            }

            mapFile.Vendors.Add(new VendorEntry
            {
                NpcName = name,
                ObjectID = (int)objectId,
                X = location.X,
                Y = location.Y
            });

            // Any write failure, such as a locked or read-only file, returns false. The file is
            // left as it was before the call.
            try
            {
                var outJson = Newtonsoft.Json.JsonConvert.SerializeObject(mapFile, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText(path, outJson);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
