/*
 * Sixteen-byte native struct holding an element buffer at offset 4; copying goes to
 * Module1.CopyElementArray, and Destroy tears down elements before freeing the buffer.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeElementArray
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeElementArray* _this, NativeElementArray* other)
	{
		Module1.CopyElementArray(_this, other);
	}

	[SpecialName]
	public static unsafe void Destroy(NativeElementArray* _this)
	{
		uint num = (uint)(*(int*)((byte*)_this + 4));
		if (num != 0)
		{
			// The range runs from the pointer at offset 4 to the one at 8, with the struct itself
			// passed as the allocator; the buffer is freed only afterwards.
			Module1.DestroyElementRange(num, *(int*)((byte*)_this + 8), (PlainVectorAllocator*)_this);
			Module1.ReleaseMemory((void*)(*(int*)((byte*)_this + 4)));
		}
		*(int*)((byte*)_this + 4) = 0;
		*(int*)((byte*)_this + 8) = 0;
		*(int*)((byte*)_this + 12) = 0;
	}
}
