using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The native records the bridge reaches through pointers. Each is sized as the offsets its callers
// read and write need, with 4-byte pointer fields as in a 32-bit process; records that only the
// native side looks into are left unsized.

// One 4-byte field: a GCHandle value or a native pointer.
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct GcRoot
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ObjectRoot
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ReporterRoot
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ObjectSlot
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ErrorReporterSlot
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct GCHandleSlot
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HandleSlot
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct NativeHandleRef
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
public struct NativeSegment
{
	public enum EMSegmentType
	{
	}
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct NativeLine
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct RawWord
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct NativeContext
{
}

// A leading 4-byte field and a handle slot at +4.
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeHandleEntry
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct PairedHandleSlot
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct SecondPairedHandleSlot
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct RawPair
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct RawPairB
{
}

// Status at +0, context at +4.
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeContextGuard
{
}

// Tree headers: the head node pointer at +4, the count at +8.
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct TreeHeader
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NodeArrayHeader
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeTreeStorage
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeTreeHolder
{
}

// Vector records: begin at +4, end at +8, capacity end at +12.
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeVector
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeHandleVector
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct IntArrayStorage
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct StringArrayStorage
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct PairStorage
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeStringArray
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeStringSet
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeValueArray
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct BufferIterator
{
}

// A handle at +0 and a vector record at +4.
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct StridedSlot
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeTreeEntry
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeTreeEntryHolder
{
}

// Tree nodes: links at +0, +4, +8, the value from +12, flag bytes after it.
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct TreeNode
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NodeAccessor
{
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct ByteAccessor24
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct ByteAccessor28
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct NodeHeader
{
}

[NativeCppClass]
internal struct NativeTree
{
	[StructLayout(LayoutKind.Sequential, Size = 36)]
	[NativeCppClass]
	internal struct Node
	{
	}
}

// Text: the runtime's string record, and a holder keeping one at +12.
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeText
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct TextHolder
{
}

// Allocators and tags with no state of their own.
[NativeCppClass]
internal struct BlockAllocator
{
}

[NativeCppClass]
internal struct NodeAllocator
{
}

[NativeCppClass]
internal struct NativeNodeAllocator
{
}

[NativeCppClass]
internal struct EntryAllocator
{
}

[NativeCppClass]
internal struct RangeDestroyer
{
}

[NativeCppClass]
internal struct ValueHandle
{
}

[NativeCppClass]
internal struct NativeArgument
{
}

[NativeCppClass]
internal struct NativeInitHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct BucketHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct EntryHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct SlotHandle
{
}

// Records that only the native side looks into.
[NativeCppClass]
public struct NativeSession
{
}

[NativeCppClass]
internal struct NativeContext2
{
}

[NativeCppClass]
internal struct NativeStream
{
}

[NativeCppClass]
internal struct NativeRecord
{
}

[NativeCppClass]
internal struct NativeFilter
{
}

[NativeCppClass]
internal struct NativeValue
{
}

[NativeCppClass]
internal struct NativeSource
{
}

[NativeCppClass]
internal struct NativeOptions
{
}

[NativeCppClass]
internal struct NativeConfig
{
}

[NativeCppClass]
internal struct NativeCallback
{
}

[NativeCppClass]
internal struct TestsetState
{
}

[NativeCppClass]
internal struct ECalState
{
}
