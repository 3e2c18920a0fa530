/*
 * Checks that invoking the entry point of the LXILanConfigInit assembly rewrites the settings file
 * named by LXI_LAN_SETTINGS so that DHCP, AutoIP, DynamicDNS, mDNS and Ping all read On, in that
 * order.
 */
using System;
using System.IO;
using Xunit;

public class LanConfigTests
{
    [Fact]
    public void MainResetsTheLanSettings()
    {
        // A GUID-named directory keeps this run's file apart from any other run.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "lan.settings");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllLines(path, new[] { "DHCP=Off", "AutoIP=Off" });
        string saved = Environment.GetEnvironmentVariable("LXI_LAN_SETTINGS");
        Environment.SetEnvironmentVariable("LXI_LAN_SETTINGS", path);
        try
        {
            System.Reflection.Assembly.Load("LXILanConfigInit").EntryPoint.Invoke(null, new object[] { new[] { "ignored" } });
            Assert.Equal(new[] { "DHCP=On", "AutoIP=On", "DynamicDNS=On", "mDNS=On", "Ping=On" }, File.ReadAllLines(path));
        }
        finally
        {
            // Restoring the earlier value and deleting the directory happen even when the entry
            // point or the assertion throws.
            Environment.SetEnvironmentVariable("LXI_LAN_SETTINGS", saved);
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
