using System;
using System.IO;
using CalKitEditor;

// Does the native host's part for 001: loads the plugins of the assembly or folder given, lists
// them, sets and reads the execution environment, closes and launches the editor dialog.
static class Program
{
    static unsafe void Main(string[] args)
    {
        SafeCalKitHandle plugins = SafeCalKitHandle.Instance;
        bool loaded = Directory.Exists(args[0]) ? plugins.LoadFromDirectory(args[0]) : plugins.LoadFromAssembly(args[0]);
        Console.WriteLine("Loaded from {0}: {1}", args[0], loaded);
        foreach (ICalKitFileFormat plugin in CalKitFilePlugins.Instance.Plugins)
        {
            Console.WriteLine("Plugin: {0}", plugin.GetType().FullName);
        }
        Module1.SetExecutionEnvironment(plugins.GetHandle(), PluginHost.EMExecutionEnvironment.Instrument);
        Console.WriteLine("Execution environment: {0}", Module1.GetExecutionEnvironment(plugins.GetHandle()));
        plugins.Close();
        Console.WriteLine("Plugins after close: {0}", CalKitFilePlugins.Instance.Plugins.Count);
        Module1.LaunchDialog(null, true, WindowStartupLocation.CenterScreen);
    }
}

// A plugin as its maker would ship it.
public class ExampleCalKitFormat : ICalKitFileFormat
{
}
