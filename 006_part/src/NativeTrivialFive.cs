/*
 * Field-less native struct; copying it does nothing because it holds no state.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeTrivialFive
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeTrivialFive* _this, NativeTrivialFive* other)
	{
	}
}
