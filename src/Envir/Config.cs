using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Client.Envir
{
    /// <summary>
    /// The client's settings, read at start from Config.ini beside the program: one "Name=Value" a line.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Defaults, kept when Config.ini is missing or has no line for a field.
        /// </summary>
        public static string IPAddress = "127.0.0.1";
        public static int Port = 7000;

        public static string FontName = "Tahoma";
        public static Size GameSize = new Size(1024, 768);
        public static bool WorldEventTrackerVisible = true;

        public static string FileName => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini");

        public static void Load()
        {
            // With no file, every field keeps its default.
            if (!File.Exists(FileName)) return;

            foreach (string line in File.ReadAllLines(FileName))
            {
                int split = line.IndexOf('=');
                // Skips lines with no '=' and lines whose name before '=' is empty.
                if (split <= 0) continue;

                // Only public static fields match, and names are case-sensitive; unknown names and
                // properties such as FileName are ignored.
                FieldInfo field = typeof(Config).GetField(line.Substring(0, split).Trim(), BindingFlags.Public | BindingFlags.Static);
                if (field == null) continue;

                try
                {
                    // Values are parsed culture-independently, e.g. "1024, 768" for GameSize; a
                    // value that fails to convert is logged and the field keeps its old value.
                    field.SetValue(null, TypeDescriptor.GetConverter(field.FieldType).ConvertFromInvariantString(line.Substring(split + 1).Trim()));
                }
                catch (Exception ex)
                {
                    CEnvir.SaveError($"Config {field.Name}: {ex.Message}");
                }
            }
        }
    }
}
