// Stand-in for the instrument's LAN configuration service: it keeps the LAN settings in a
// file (LXI_LAN_SETTINGS, by default ~/.lxi/lan.settings) and a LAN configuration initialize
// resets them to their defaults, printing what it set.
using System;
using System.IO;

namespace Agilent.Cdf.Api.Lxi
{
    public static class LxiLanUtilities
    {
        static readonly string[] Defaults =
        {
            "DHCP=On",
            "AutoIP=On",
            "DynamicDNS=On",
            "mDNS=On",
            "Ping=On",
        };

        static string SettingsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("LXI_LAN_SETTINGS");
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(Path.Combine(home, ".lxi"), "lan.settings");
                }
                return path;
            }
        }

        public static void LanConfigurationInitialize()
        {
            string path = SettingsPath;
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(path, Defaults);
            Console.WriteLine("LAN configuration initialized: " + path);
            foreach (string line in Defaults)
            {
                Console.WriteLine("  " + line);
            }
        }
    }
}
