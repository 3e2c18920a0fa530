/*
 * Field-less struct passed as the allocator when element arrays are destroyed; copying it does
 * nothing.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct PlainVectorAllocator
{
	[SpecialName]
	public static unsafe void CopyFrom(PlainVectorAllocator* _this, PlainVectorAllocator* other)
	{
	}
}
