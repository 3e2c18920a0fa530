/*
 * Tests the cal kit plugin host from the part001 assembly, which fills the shared
 * CalKitFilePlugins registry. Plugins are loaded from an assembly file or a folder, native records
 * are added as CalKitFile plugins, and the execution environment set on either side is read on the
 * other. Closing the host empties the registry and the host's native record list. Because the
 * registry is one static instance, each test clears Plugins before it relies on the count.
 */
extern alias part001;
using System;
using System.IO;
using CalKitEditor;
using part001::CalKitEditor;
using Xunit;
using CalKitFile = part001::CalKitFile;
using OwnerWindow = part001::OwnerWindow;
using PluginHost = part001::PluginHost;
using PluginRecord = part001::PluginRecord;
using SafeCalKitHandle = part001::SafeCalKitHandle;

// A plugin as its maker would ship it, found in this assembly.
public class TestCalKitFormat : ICalKitFileFormat
{
}

public class CalKitPluginTests
{
    /// <summary>
    /// One instance shared by all tests in the run, so plugins left by one test stay visible to the
    /// next unless cleared.
    /// </summary>
    private static readonly CalKitFilePlugins Registry = CalKitFilePlugins.Instance;

    [Fact]
    public unsafe void PluginsLoadTakeTheEnvironmentAndCloseThroughTheSharedHost()
    {
        SafeCalKitHandle plugins = SafeCalKitHandle.Instance;
        Assert.Same(plugins, SafeCalKitHandle.Instance);
        PluginHost* host = plugins.GetHandle();
        Registry.Plugins.Clear();

        Assert.True(plugins.LoadFromAssembly(typeof(TestCalKitFormat).Assembly.Location));
        Assert.Single(Registry.Plugins, p => p is TestCalKitFormat);
        // A bare four-byte block serves as the native record. AddPlugin wraps it in a CalKitFile
        // appended last, whose handle is the same pointer.
        PluginRecord* record = (PluginRecord*)part001::Module1.AllocateNative(4);
        Assert.True(part001::Module1.AddPlugin(host, record, true));
        CalKitFile file = (CalKitFile)Registry.Plugins[Registry.Plugins.Count - 1];
        Assert.True(file.GetHandle() == record);

        // The environment is one shared value: set through the host it reads in the registry, and
        // set in the registry it reads through the host.
        part001::Module1.SetExecutionEnvironment(host, PluginHost.EMExecutionEnvironment.Instrument);
        Assert.Equal(PluginHost.EMExecutionEnvironment.Instrument, Registry.ExecutionEnvironment);
        Registry.ExecutionEnvironment = PluginHost.EMExecutionEnvironment.Standalone;
        Assert.Equal(PluginHost.EMExecutionEnvironment.Standalone, part001::Module1.GetExecutionEnvironment(host));

        // The native host keeps the record in its record list, 4 bytes into the host.
        int* storage = (int*)part001::Module1.AllocateNative(8);
        // Builds a one-entry vector record: begin = storage, end = storage + 1, and capacity end =
        // storage + 2.
        storage[0] = (int)record;
        int* list = (int*)((byte*)host + 4);
        list[0] = (int)storage;
        list[1] = (int)(storage + 1);
        list[2] = (int)(storage + 2);
        plugins.Close();
        Assert.Empty(Registry.Plugins);
        // Begin equals end after Close, so the host's record list has been emptied.
        Assert.Equal(list[0], list[1]);
        file.Dispose();
        Assert.True(file.IsInvalid());
        // A second Dispose on an already invalid file must not throw.
        file.Dispose();
    }

    [Fact]
    public void LoadFromDirectoryLoadsEachAssemblyOfTheFolder()
    {
        // A fresh folder name per run keeps parallel or repeated runs apart.
        string folder = Path.Combine(Path.GetTempPath(), "calkit-plugins-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            File.Copy(typeof(TestCalKitFormat).Assembly.Location, Path.Combine(folder, "Tests.dll"));
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "not an assembly");
            Registry.Plugins.Clear();
            Assert.True(SafeCalKitHandle.Instance.LoadFromDirectory(folder));
            Assert.Single(Registry.Plugins, p => p.GetType().FullName == typeof(TestCalKitFormat).FullName);

            // A .dll that is no assembly makes the folder fail, the others still load.
            File.WriteAllText(Path.Combine(folder, "broken.dll"), "not an assembly");
            Registry.Plugins.Clear();
            // The folder answers false as soon as one .dll fails to load, yet Tests.dll still adds
            // its one plugin.
            Assert.False(SafeCalKitHandle.Instance.LoadFromDirectory(folder));
            Assert.Single(Registry.Plugins);
        }
        finally
        {
            // Cleanup runs even after a failed assert, so the folder and registry do not leak into
            // other tests.
            Directory.Delete(folder, true);
            Registry.Plugins.Clear();
        }
    }

    [Fact]
    public unsafe void MissingPathsAndNullRecordsAddNothing()
    {
        SafeCalKitHandle plugins = SafeCalKitHandle.Instance;
        Registry.Plugins.Clear();
        string missing = Path.Combine(Path.GetTempPath(), "calkit-missing-" + Guid.NewGuid().ToString("N"));
        // Missing paths answer false rather than throw.
        Assert.False(plugins.LoadFromAssembly(missing + ".dll"));
        Assert.False(plugins.LoadFromDirectory(missing));
        Assert.False(part001::Module1.AddPlugin(plugins.GetHandle(), null, true));
        Assert.Empty(Registry.Plugins);
    }

    [Fact]
    public unsafe void LaunchDialogHandsOwnerModalFlagAndLocationToTheEditor()
    {
        TextWriter previous = Console.Out;
        StringWriter output = new StringWriter();
        // Console output is captured and restored in finally, so later tests write to the real
        // console again.
        Console.SetOut(output);
        try
        {
            part001::Module1.LaunchDialog((OwnerWindow*)0x1234, false, WindowStartupLocation.CenterOwner);
        }
        finally
        {
            Console.SetOut(previous);
        }
        // The editor prints the owner in hex and false as "modeless", so pointer 0x1234 comes back
        // unchanged.
        Assert.Equal("Cal kit editor dialog: owner 0x1234, modeless, CenterOwner", output.ToString().Trim());
    }
}
