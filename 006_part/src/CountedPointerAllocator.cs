using Microsoft.VisualC;
using System.Runtime.CompilerServices;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct CountedPointerAllocator
{
	/// <summary>
	/// CopyFrom is empty, so copying this struct needs no member work.
	/// </summary>
	[SpecialName]
	public static unsafe void CopyFrom(CountedPointerAllocator* _this, CountedPointerAllocator* other)
	{
	}
}
