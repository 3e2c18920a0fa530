/*
 * Four-byte native struct that hands copying to Module1.AddObject and destruction to
 * Module1.ReleaseObject, keeping no logic of its own.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 4)]
[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeHandleWrapper
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeHandleWrapper* _this, NativeHandleWrapper* other)
	{
		Module1.AddObject(_this, other);
	}

	[SpecialName]
	public static unsafe void Destroy(NativeHandleWrapper* _this)
	{
		Module1.ReleaseObject(_this);
	}
}
