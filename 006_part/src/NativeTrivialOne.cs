/*
 * Empty native struct; CopyFrom has no fields to copy and does nothing.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(64)]
internal struct NativeTrivialOne
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeTrivialOne* _this, NativeTrivialOne* other)
	{
	}
}
