/*
 * Supplies the nav graph for the current map. It reads Data\Nav\<map file>.nav.json, or it
 * generates a graph with NavGraphGenerator and writes it to that file. Stride, connect radius and
 * regeneration come from nav.config.json, with per-map overrides. RequestRegenerateOnce sets a
 * static flag that forces regeneration on the next load. The flag is cleared only after a
 * successful generate and save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Client.Scenes;
using Client.Scenes.Views;
using Library.SystemModels;
using Client.Envir;

namespace Client.Models
{
    public static class NavGraphLoader
    {
        private static bool _forceRegenerateOnce = false;

        /// <summary>
        /// A missing, unreadable or null config gives a default NavConfig, so callers always get an
        /// object.
        /// </summary>
        private static NavConfig LoadConfig()
        {
            try
            {
                // Keep config co-located with Data\Nav for simplicity
                string path = Path.Combine(@".\Data\Nav", "nav.config.json");
                if (!File.Exists(path)) return new NavConfig();
                string json = File.ReadAllText(path);
                return JsonConvert.DeserializeObject<NavConfig>(json) ?? new NavConfig();
            }
            catch
            {
                return new NavConfig();
            }
        }

        public static void RequestRegenerateOnce()
        {
            _forceRegenerateOnce = true;
        }

        public static NavGraph LoadForCurrentMap()
        {
            if (GameScene.Game?.MapControl?.MapInfo == null) return null;

            string mapFile = GameScene.Game.MapControl.MapInfo.FileName;
            string jsonPath = Path.Combine(@".\Data\Nav", mapFile + ".nav.json");

            var cfg = LoadConfig();
            cfg = cfg ?? new NavConfig();
            // The config itself is non-null here, but a JSON "Maps": null would leave the
            // dictionary null, so one is supplied.
            cfg.Maps = cfg.Maps ?? new Dictionary<string, NavConfigMap>(StringComparer.OrdinalIgnoreCase);

            // Per-map overrides
            NavConfigMap per;
            cfg.Maps.TryGetValue(mapFile, out per);

            // For example, with DefaultStride 6 and a per-map Stride of 4 the stride is 4. If the
            // map has no entry, or its Stride is null, the stride is 6.
            int stride = per?.Stride ?? cfg.DefaultStride;
            int connectRadius = per?.ConnectRadius ?? cfg.DefaultConnectRadius;
            bool regen = _forceRegenerateOnce || (per?.RegenerateOnLoad ?? cfg.RegenerateOnLoad);

            // On this path the existing file is never read. If generation yields null or no nodes,
            // the method returns null even when an older file exists.
            if (!File.Exists(jsonPath) || regen)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(jsonPath));
                    var generated = NavGraphGenerator.Generate(GameScene.Game.MapControl, stride, connectRadius);
                    if (generated != null && generated.Nodes.Count > 0)
                    {
                        string outJson = JsonConvert.SerializeObject(generated, Formatting.Indented);
                        File.WriteAllText(jsonPath, outJson);
                        generated.Build();
                        // The flag is reset only here, so a failed generation is retried on the
                        // next load.
                        _forceRegenerateOnce = false;
                        return generated;
                    }
                }
                catch { return null; }

                return null;
            }

            try
            {
                string json = File.ReadAllText(jsonPath);
                var graph = JsonConvert.DeserializeObject<NavGraph>(json);
                // Build fills the adjacency tables that the planner's neighbor lookup needs. A
                // file containing only null gives null.
                graph?.Build();
                return graph;
            }
            catch { return null; }
        }
    }
}
