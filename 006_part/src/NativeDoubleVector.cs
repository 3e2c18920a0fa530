/*
 * Sixteen-byte native struct whose copy is delegated to Module1.CopyDoubleVector and whose Destroy
 * frees the buffer pointer stored at offset 4, then zeroes offsets 4, 8 and 12.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
internal struct NativeDoubleVector
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeDoubleVector* _this, NativeDoubleVector* other)
	{
		Module1.CopyDoubleVector(_this, other);
	}

	[SpecialName]
	public static unsafe void Destroy(NativeDoubleVector* _this)
	{
		uint num = (uint)(*(int*)((byte*)_this + 4));
		// A zero buffer skips the release, so calling Destroy twice frees nothing the second time.
		if (num != 0)
		{
			Module1.ReleaseMemory((void*)num);
		}
		*(int*)((byte*)_this + 4) = 0;
		*(int*)((byte*)_this + 8) = 0;
		*(int*)((byte*)_this + 12) = 0;
	}
}
