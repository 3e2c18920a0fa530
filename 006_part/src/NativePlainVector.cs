/*
 * Sixteen-byte native struct whose copy is delegated to Module1.CopyPlainVector and whose Destroy
 * frees the buffer pointer at offset 4, then clears offsets 4, 8 and 12.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
[NativeCppClass]
internal struct NativePlainVector
{
	[SpecialName]
	public static unsafe void CopyFrom(NativePlainVector* _this, NativePlainVector* other)
	{
		Module1.CopyPlainVector(_this, other);
	}

	[SpecialName]
	public static unsafe void Destroy(NativePlainVector* _this)
	{
		uint num = (uint)(*(int*)((byte*)_this + 4));
		// Skipping the release on a zero buffer lets Destroy run safely on an already-cleared
		// struct.
		if (num != 0)
		{
			Module1.ReleaseMemory((void*)num);
		}
		*(int*)((byte*)_this + 4) = 0;
		*(int*)((byte*)_this + 8) = 0;
		*(int*)((byte*)_this + 12) = 0;
	}
}
