/*
 * Native struct without fields, so its CopyFrom body is empty.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct NativeTrivialFour
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeTrivialFour* _this, NativeTrivialFour* other)
	{
	}
}
