/*
 * Sixteen-byte native struct whose elements are NativeTypedArray values; copying goes to
 * Module1.CopySecondTypedArray, and Destroy destroys every element before freeing the buffer.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(64)]
internal struct NativeSecondTypedArray
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeSecondTypedArray* _this, NativeSecondTypedArray* other)
	{
		Module1.CopySecondTypedArray(_this, other);
	}

	[SpecialName]
	public static unsafe void Destroy(NativeSecondTypedArray* _this)
	{
		uint num = (uint)(*(int*)((byte*)_this + 4));
		if (num != 0)
		{
			NativeArgument argument = default(NativeArgument);
			// The range runs from the pointer at offset 4 to the one at offset 8, with the struct
			// passed as its own allocator and a default argument; the buffer is released only
			// after that.
			Module1.DestroyListRange((NativeTypedArray*)num, (NativeTypedArray*)(*(int*)((byte*)_this + 8)), (TypedArrayAllocator*)_this, argument);
			Module1.ReleaseMemory((void*)(*(int*)((byte*)_this + 4)));
		}
		*(int*)((byte*)_this + 4) = 0;
		*(int*)((byte*)_this + 8) = 0;
		*(int*)((byte*)_this + 12) = 0;
	}
}
