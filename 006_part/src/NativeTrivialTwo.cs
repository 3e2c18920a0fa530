/*
 * Empty native struct, so CopyFrom leaves both pointers untouched.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
internal struct NativeTrivialTwo
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeTrivialTwo* _this, NativeTrivialTwo* other)
	{
	}
}
