/*
 * Field-less struct that NativeTypedArray.Destroy passes as its allocator; its copy routine does
 * nothing.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(64)]
internal struct StridedSlotAllocator
{
	[SpecialName]
	public static unsafe void CopyFrom(StridedSlotAllocator* _this, StridedSlotAllocator* other)
	{
	}
}
