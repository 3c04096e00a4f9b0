/*
 * Describes recorded walking routes for each map and reads and writes them as Data\Movement\<map
 * file>.movement.json, relative to the working directory. Both the loader and the saver take the
 * map from GameScene's current MapInfo. The loader creates a skeleton file when none exists. The
 * saver appends one route after checking for duplicates and then rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Client.Scenes;
using Client.Scenes.Views;

namespace Client.Models
{
    /// <summary>
    /// Only X and Y are serialized. Location is rebuilt from them on each access.
    /// </summary>
    public sealed class MovementRoutePoint
    {
        public int X { get; set; }
        public int Y { get; set; }
        [JsonIgnore]
        public System.Drawing.Point Location => new System.Drawing.Point(X, Y);
    }

    public sealed class MovementRoute
    {
        public string Name { get; set; }
        public string ToNpcName { get; set; }
        /// <summary>
        /// Points are stored in walking order. The saver compares only the first and last points.
        /// </summary>
        public List<MovementRoutePoint> Points { get; set; } = new List<MovementRoutePoint>();
    }

    public sealed class MovementRoutesFile
    {
        public string MapFile { get; set; }
        public List<MovementRoute> Routes { get; set; } = new List<MovementRoute>();
    }

    public static class MovementRoutesLoader
    {
        /// <summary>
        /// Returns null when there is no current map, when seeding the missing file fails, or when
        /// reading or parsing fails. On first use the file is written with MapFile set and an empty
        /// Routes list and then read back, so the caller gets an object with zero routes rather
        /// than null.
        /// </summary>
        public static MovementRoutesFile LoadForCurrentMap()
        {
            var map = GameScene.Game?.MapControl?.MapInfo;
            if (map == null) return null;

            string dir = @".\Data\Movement";
            string path = Path.Combine(dir, map.FileName + ".movement.json");
            if (!File.Exists(path))
            {
                try
                {
                    // Seed an empty file to make authoring easier
                    Directory.CreateDirectory(dir);
                    var seed = new MovementRoutesFile { MapFile = map.FileName };
                    File.WriteAllText(path, Newtonsoft.Json.JsonConvert.SerializeObject(seed, Newtonsoft.Json.Formatting.Indented));
                }
                catch { return null; }
            }
            try
            {
                var json = File.ReadAllText(path);
                return JsonConvert.DeserializeObject<MovementRoutesFile>(json);
            }
            catch { return null; }
        }
    }

    // Utility to save a route to a file
    public static class MovementRoutesSaver
    {
        /// <summary>
        /// False covers five cases: no current map, an empty NPC name, null or empty points, a
        /// duplicate route, or a failed write. True means the file was rewritten with the new route
        /// appended.
        /// </summary>
        public static bool SaveRoute(string toNpcName, System.Collections.Generic.IList<System.Drawing.Point> points)
        {
            var map = GameScene.Game?.MapControl?.MapInfo;
            if (map == null || string.IsNullOrEmpty(toNpcName) || points == null || points.Count == 0) return false;

            string dir = @".\Data\Movement";
            System.IO.Directory.CreateDirectory(dir);
            string path = System.IO.Path.Combine(dir, map.FileName + ".movement.json");

            MovementRoutesFile mapFile = new MovementRoutesFile { MapFile = map.FileName };
            // If the existing file can't be parsed, mapFile stays fresh, so the save replaces
            // every route that was in it.
            if (System.IO.File.Exists(path))
            {
                try
                {
                    var json = System.IO.File.ReadAllText(path);
                    var existing = Newtonsoft.Json.JsonConvert.DeserializeObject<MovementRoutesFile>(json);
                    if (existing != null) mapFile = existing;
                }
                catch { /* overwrite if corrupt */ }
            }

            // Avoid duplicates: same start/end to same NPC
            var start = points[0];
            var end = points[points.Count - 1];
            // A route is a duplicate when it goes to the same NPC name (ordinal, case-sensitive)
            // with the same first and last points; its middle points are ignored. For example, a
            // stored route (5,5)→(20,8) blocks a new (5,5)→(12,3)→(20,8) to that NPC.
            foreach (var r in mapFile.Routes)
            {
                if (!string.Equals(r.ToNpcName, toNpcName)) continue;
                // A stored route with no points has no endpoints to compare, so it never blocks a
                // save.
                if (r.Points.Count == 0) continue;
                var s = new System.Drawing.Point(r.Points[0].X, r.Points[0].Y);
                var e = new System.Drawing.Point(r.Points[r.Points.Count - 1].X, r.Points[r.Points.Count - 1].Y);
                if (s == start && e == end) return false; // already recorded
            }

            var route = new MovementRoute
            {
                Name = $"Route to {toNpcName}",
                ToNpcName = toNpcName,
            };
            // Each input point is copied in order, so the stored route keeps the recorded
            // sequence.
            foreach (var p in points)
                route.Points.Add(new MovementRoutePoint { X = p.X, Y = p.Y });

            mapFile.Routes.Add(route);

            // The whole file is serialized again, not appended to, so concurrent writers would
            // overwrite each other.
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
