/*
 * Sixteen-byte native struct whose copy is delegated to Module1.CopyTypedArray, and whose Destroy
 * destroys the stored elements, then frees the buffer at offset 4.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeTypedArray
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeTypedArray* _this, NativeTypedArray* other)
	{
		Module1.CopyTypedArray(_this, other);
	}

	[SpecialName]
	public static unsafe void Destroy(NativeTypedArray* _this)
	{
		uint num = (uint)(*(int*)((byte*)_this + 4));
		if (num != 0)
		{
			NativeArgument argument = default(NativeArgument);
			// Elements from offset 4 up to the pointer at 8 are destroyed with the struct passed
			// as its allocator; the zeroing afterwards makes a repeated Destroy a no-op.
			Module1.DestroyTypedRange(num, *(int*)((byte*)_this + 8), (StridedSlotAllocator*)_this, argument);
			Module1.ReleaseMemory((void*)(*(int*)((byte*)_this + 4)));
		}
		*(int*)((byte*)_this + 4) = 0;
		*(int*)((byte*)_this + 8) = 0;
		*(int*)((byte*)_this + 12) = 0;
	}
}
