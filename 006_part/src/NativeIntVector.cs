/*
 * Sixteen-byte native struct whose copy is delegated to Module1.CopyIntVector and whose Destroy
 * frees the buffer pointer at offset 4, then zeroes offsets 4, 8 and 12.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct NativeIntVector
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeIntVector* _this, NativeIntVector* other)
	{
		Module1.CopyIntVector(_this, other);
	}

	[SpecialName]
	public static unsafe void Destroy(NativeIntVector* _this)
	{
		uint num = (uint)(*(int*)((byte*)_this + 4));
		// With a zero buffer the release is skipped, so a repeated Destroy only rewrites zeros.
		if (num != 0)
		{
			Module1.ReleaseMemory((void*)num);
		}
		*(int*)((byte*)_this + 4) = 0;
		*(int*)((byte*)_this + 8) = 0;
		*(int*)((byte*)_this + 12) = 0;
	}
}
