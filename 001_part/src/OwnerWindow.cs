using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// The native window that owns the editor dialog.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
[NativeCppClass]
internal struct OwnerWindow
{
}
