/*
 * Field-less native struct; its copy routine is empty since there is nothing to copy.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct SecondTypedArrayAllocator
{
	[SpecialName]
	public static unsafe void CopyFrom(SecondTypedArrayAllocator* _this, SecondTypedArrayAllocator* other)
	{
	}
}
