using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct NativeTrivialNine
{
	/// <summary>
	/// CopyFrom is empty, so copying this struct needs no member work.
	/// </summary>
	[SpecialName]
	public static unsafe void CopyFrom(NativeTrivialNine* _this, NativeTrivialNine* other)
	{
	}
}
