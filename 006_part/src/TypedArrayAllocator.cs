/*
 * Field-less struct that NativeSecondTypedArray.Destroy passes as allocator; copying does nothing.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct TypedArrayAllocator
{
	[SpecialName]
	public static unsafe void CopyFrom(TypedArrayAllocator* _this, TypedArrayAllocator* other)
	{
	}
}
