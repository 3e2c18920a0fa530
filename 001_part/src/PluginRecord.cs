using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// A native plugin record, handed in by the native host and wrapped as a CalKitFile.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
[NativeCppClass]
internal struct PluginRecord
{
}
