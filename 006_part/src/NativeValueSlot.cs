/*
 * Sixteen-byte native struct whose copy goes to Module1.AssignValueSlot and whose teardown goes to
 * Module1.DestroyValueSlot, with no field handling of its own.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(64)]
internal struct NativeValueSlot
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeValueSlot* _this, NativeValueSlot* other)
	{
		Module1.AssignValueSlot(_this, other);
	}

	[SpecialName]
	public static unsafe void Destroy(NativeValueSlot* _this)
	{
		Module1.DestroyValueSlot(_this);
	}
}
