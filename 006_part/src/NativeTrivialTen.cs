using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeTrivialTen
{
	/// <summary>
	/// CopyFrom is empty, so copying this struct needs no member work.
	/// </summary>
	[SpecialName]
	public static unsafe void CopyFrom(NativeTrivialTen* _this, NativeTrivialTen* other)
	{
	}
}
