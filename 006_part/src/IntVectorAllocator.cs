/*
 * Field-less native struct; CopyFrom is empty because there is no state to copy.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct IntVectorAllocator
{
	[SpecialName]
	public static unsafe void CopyFrom(IntVectorAllocator* _this, IntVectorAllocator* other)
	{
	}
}
