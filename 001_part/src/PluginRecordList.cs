using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// The host's native plugin list: plugin record pointers kept as a 32-bit vector, with begin, end
/// and capacity as 4-byte pointers at +0, +4 and +8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct PluginRecordList
{
}
