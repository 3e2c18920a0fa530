using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct NativeSizedPointer
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeSizedPointer* _this, NativeSizedPointer* other)
	{
		Module1.AssignSizedPointer(_this, other);
	}

	[SpecialName]
	public static unsafe void Destroy(NativeSizedPointer* _this)
	{
		// The block at offset 4 is freed only when nonzero. All three fields are cleared
		// afterwards, so a repeated Destroy releases nothing.
		uint num = (uint)(*(int*)((byte*)_this + 4));
		if (num != 0)
		{
			Module1.ReleaseMemory((void*)num);
		}
		*(int*)((byte*)_this + 4) = 0;
		*(int*)((byte*)_this + 8) = 0;
		*(int*)((byte*)_this + 12) = 0;
	}
}
