/*
 * Field-less native struct whose copy routine is empty for lack of state.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
internal struct NativeTrivialSix
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeTrivialSix* _this, NativeTrivialSix* other)
	{
	}
}
