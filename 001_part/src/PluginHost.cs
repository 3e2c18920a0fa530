using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// The native plugin host, 32 bytes: the GCHandle of the shared CalKitFilePlugins object as a
/// 4-byte value at +0, then the native plugin record list at +4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
public struct PluginHost
{
	public enum EMExecutionEnvironment
	{
		Standalone,
		Instrument
	}
}
