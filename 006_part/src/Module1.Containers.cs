using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// The vector records here hold begin at +4, end at +8 and the end of their capacity at +12,
    /// each a 4-byte address; their leading 4 bytes are never touched. Elements are 4 bytes (ints
    /// and wrappers), 16 bytes (vector records and BufferIterator values), 20 bytes (StridedSlot:
    /// a wrapper, then an int vector at +4) or 28 bytes (the runtime's narrow string).
    /// </summary>
    private static unsafe int First(void* record)
    {
        return *(int*)((nint)record + 4);
    }

    private static unsafe int Last(void* record)
    {
        return *(int*)((nint)record + 8);
    }

    /// <summary>
    /// The runtime's length error: a vector was asked for more elements than 32 bits can address.
    /// Thrown before anything is allocated.
    /// </summary>
    internal static void ThrowLengthError()
    {
        throw new ArgumentOutOfRangeException("count", "vector<T> too long");
    }

    internal static void ThrowListLengthError()
    {
        throw new ArgumentOutOfRangeException("count", "vector<T> too long");
    }

    /// <summary>
    /// operator new for count elements of size bytes; like the runtime's, it throws when no memory
    /// is left.
    /// </summary>
    private static unsafe void* AllocateElements(uint count, uint size)
    {
        void* block = AllocateBlock(count * size);
        if (block == null)
        {
            throw new OutOfMemoryException();
        }
        return block;
    }

    internal static unsafe NativeTypedArray* Allocate(TypedArrayAllocator* allocator, uint count)
    {
        return (NativeTypedArray*)AllocateElements(count, 16);
    }

    internal static unsafe StridedSlot* Allocate(StridedSlotAllocator* allocator, uint count)
    {
        return (StridedSlot*)AllocateElements(count, 20);
    }

    /// <summary>
    /// Placement delete, called when a copy into raw memory throws: the memory belongs to the
    /// caller, so nothing is freed.
    /// </summary>
    internal static unsafe void PlacementDelete(void* memory, void* place)
    {
    }

    /// <summary>
    /// Same as TryAllocateArray for any element size: the record is emptied, and a nonzero count
    /// gets a block with begin == end and the capacity end count elements on.
    /// </summary>
    private static unsafe bool TryAllocateRecord(void* record, uint count, uint size)
    {
        *(int*)((nint)record + 4) = 0;
        *(int*)((nint)record + 8) = 0;
        *(int*)((nint)record + 12) = 0;
        if (count == 0u)
        {
            return false;
        }
        if (uint.MaxValue / size < count)
        {
            ThrowLengthError();
        }
        byte* block = (byte*)AllocateElements(count, size);
        *(int*)((nint)record + 4) = (int)block;
        *(int*)((nint)record + 8) = (int)block;
        *(int*)((nint)record + 12) = (int)(block + count * size);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryAllocate(NativeElementArray* target, uint count)
    {
        return TryAllocateRecord(target, count, 16);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryAllocate(NativePlainVector* target, uint count)
    {
        return TryAllocateRecord(target, count, 16);
    }

    /// <summary>
    /// Replaces the record's block by one of count elements; the live elements are moved over as
    /// they are, since each owns its memory through its own fields.
    /// </summary>
    private static unsafe void Reallocate(void* record, uint count, uint size)
    {
        uint bytes = (uint)(Last(record) - First(record));
        byte* block = (byte*)AllocateElements(count, size);
        if (First(record) != 0)
        {
            Buffer.MemoryCopy((void*)First(record), block, bytes, bytes);
            ReleaseMemory((void*)First(record));
        }
        *(int*)((nint)record + 4) = (int)block;
        *(int*)((nint)record + 8) = (int)(block + bytes);
        *(int*)((nint)record + 12) = (int)(block + count * size);
    }

    /// <summary>
    /// resize() as the storages use it, to a count no smaller than the live one: a block too small
    /// is replaced by one of count elements, or half as many again as its capacity when that is
    /// more. The new elements are zeroed, which is an empty vector record.
    /// </summary>
    private static unsafe void GrowRecord(void* record, uint count, uint size)
    {
        uint live = (uint)(Last(record) - First(record)) / size;
        if (count <= live)
        {
            return;
        }
        uint capacity = (uint)(*(int*)((nint)record + 12) - First(record)) / size;
        if (capacity < count)
        {
            if (uint.MaxValue / size < count)
            {
                ThrowLengthError();
            }
            uint grown = capacity + capacity / 2u;
            Reallocate(record, grown < count || uint.MaxValue / size < grown ? count : grown, size);
        }
        int* end = (int*)(First(record) + (int)(count * size));
        for (int* item = (int*)Last(record); item != end; item++)
        {
            *item = 0;
        }
        *(int*)((nint)record + 8) = (int)end;
    }

    internal static unsafe void Resize(IntArrayStorage* storage, uint count)
    {
        GrowRecord(storage, count, 16);
    }

    internal static unsafe void Resize(StringArrayStorage* storage, uint count)
    {
        GrowRecord(storage, count, 16);
    }

    internal static unsafe void Resize(PairStorage* storage, uint count)
    {
        GrowRecord(storage, count, 16);
    }

    /// <summary>
    /// Resizes the string vector record at address record to count strings; a new string is
    /// empty, with its text in place (capacity 15 at +24).
    /// </summary>
    internal static unsafe void ResizeStringVector(int record, uint count)
    {
        int live = Last((void*)record) - First((void*)record);
        GrowRecord((void*)record, count, 28);
        for (int item = First((void*)record) + live; item != Last((void*)record); item += 28)
        {
            *(int*)(item + 24) = 15;
        }
    }

    /// <summary>
    /// Resizes the vector record at address record to count empty vector records.
    /// </summary>
    internal static unsafe void ResizeVectorOfVectors(int record, uint count)
    {
        GrowRecord((void*)record, count, 16);
    }

    /// <summary>
    /// reserve(): room for count ints, the live ones kept.
    /// </summary>
    internal static unsafe void Reserve(NativeIntVector* slot, uint count)
    {
        if ((uint)(*(int*)((nint)slot + 12) - First(slot)) / 4u < count)
        {
            if (1073741823u < count)
            {
                ThrowLengthError();
            }
            Reallocate(slot, count, 4);
        }
    }

    /// <summary>
    /// Appends each value; a full block grows by half its capacity, or by one when empty.
    /// </summary>
    internal static unsafe void AppendAll(IEnumerable<int> values, NativeIntVector* slot)
    {
        foreach (int value in values)
        {
            if (Last(slot) == *(int*)((nint)slot + 12))
            {
                uint capacity = (uint)(Last(slot) - First(slot)) / 4u;
                Reserve(slot, capacity + Math.Max(capacity / 2u, 1u));
            }
            *(int*)Last(slot) = value;
            *(int*)((nint)slot + 8) = Last(slot) + 4;
        }
    }

    /// <summary>
    /// Copy-constructs a record of plain elements: an empty source leaves the record empty with no
    /// block.
    /// </summary>
    private static unsafe void CopyPlainRecord(void* target, void* source, uint size)
    {
        uint bytes = (uint)(Last(source) - First(source));
        if (TryAllocateRecord(target, bytes / size, size))
        {
            Buffer.MemoryCopy((void*)First(source), (void*)First(target), bytes, bytes);
            *(int*)((nint)target + 8) = First(target) + (int)bytes;
        }
    }

    internal static unsafe void CopyPlainVector(NativePlainVector* @this, NativePlainVector* other)
    {
        CopyPlainRecord(@this, other, 16);
    }

    internal static unsafe void ConstructCopy(NativePlainVector* target, NativePlainVector* source)
    {
        CopyPlainVector(target, source);
    }

    internal static unsafe void CopyIntVector(NativeIntVector* @this, NativeIntVector* other)
    {
        CopyPlainRecord(@this, other, 4);
    }

    internal static unsafe void ConstructCopy(NativeIntVector* target, NativeIntVector* source)
    {
        CopyIntVector(target, source);
    }

    /// <summary>
    /// A segment's values: the doubles from begin to end.
    /// </summary>
    internal static unsafe void CopyDoubleVector(NativeDoubleVector* @this, NativeDoubleVector* other)
    {
        CopyPlainRecord(@this, other, 8);
    }

    internal static unsafe double[] ToDoubleArray(NativeDoubleVector* item)
    {
        double[] values = new double[(Last(item) - First(item)) / 8];
        Marshal.Copy((IntPtr)First(item), values, 0, values.Length);
        return values;
    }

    /// <summary>
    /// Assignment of int vectors: self-assignment changes nothing; a source that fits the capacity
    /// is copied over the block, which is kept; otherwise the block is replaced by one of the
    /// source's size.
    /// </summary>
    internal static unsafe void Assign(NativeIntVector* target, NativeIntVector* source)
    {
        if (target != source)
        {
            uint bytes = (uint)(Last(source) - First(source));
            if ((uint)(*(int*)((nint)target + 12) - First(target)) < bytes)
            {
                if (First(target) != 0)
                {
                    ReleaseMemory((void*)First(target));
                }
                TryAllocateRecord(target, bytes / 4u, 4);
            }
            Buffer.MemoryCopy((void*)First(source), (void*)First(target), bytes, bytes);
            *(int*)((nint)target + 8) = First(target) + (int)bytes;
        }
    }

    /// <summary>
    /// Assignment of 16-byte plain values from first to last over destination; returns the end of
    /// what was written.
    /// </summary>
    internal static unsafe BufferIterator* CopyPlainRange(BufferIterator* first, BufferIterator* last, BufferIterator* destination)
    {
        long bytes = (nint)last - (nint)first;
        Buffer.MemoryCopy(first, destination, bytes, bytes);
        return (BufferIterator*)((nint)destination + (nint)bytes);
    }

    /// <summary>
    /// The copies into raw memory after the old end: each builds its elements from first to last at
    /// destination and returns the end of what was built.
    /// </summary>
    internal static unsafe BufferIterator* UninitializedCopy(NativePlainVector* owner, BufferIterator* first, BufferIterator* last, BufferIterator* destination)
    {
        return CopyPlainRange(first, last, destination);
    }

    internal static unsafe NativePlainVector* UninitializedCopy(NativeElementArray* owner, NativePlainVector* first, NativePlainVector* last, NativePlainVector* destination)
    {
        for (; first != last; first = (NativePlainVector*)((nint)first + 16))
        {
            CopyPlainVector(destination, first);
            destination = (NativePlainVector*)((nint)destination + 16);
        }
        return destination;
    }

    internal static unsafe NativeTypedArray* UninitializedCopy(NativeSecondTypedArray* owner, NativeTypedArray* first, NativeTypedArray* last, NativeTypedArray* destination)
    {
        for (; first != last; first = (NativeTypedArray*)((nint)first + 16))
        {
            CopyTypedArray(destination, first);
            destination = (NativeTypedArray*)((nint)destination + 16);
        }
        return destination;
    }

    internal static unsafe StridedSlot* UninitializedCopy(NativeTypedArray* owner, StridedSlot* first, StridedSlot* last, StridedSlot* destination)
    {
        for (; first != last; first = (StridedSlot*)((nint)first + 20))
        {
            AddObject((NativeHandleWrapper*)destination, (NativeHandleWrapper*)first);
            CopyIntVector((NativeIntVector*)((nint)destination + 4), (NativeIntVector*)((nint)first + 4));
            destination = (StridedSlot*)((nint)destination + 20);
        }
        return destination;
    }

    /// <summary>
    /// Copy constructors: a block of the source's count, each element built as a copy.
    /// </summary>
    internal static unsafe void CopyElementArray(NativeElementArray* @this, NativeElementArray* other)
    {
        if (TryAllocate(@this, (uint)(Last(other) - First(other) >> 4)))
        {
            *(int*)((nint)@this + 8) = (int)UninitializedCopy(@this, (NativePlainVector*)First(other), (NativePlainVector*)Last(other), (NativePlainVector*)First(@this));
        }
    }

    internal static unsafe void ConstructCopy(NativeElementArray* target, NativeElementArray* source)
    {
        CopyElementArray(target, source);
    }

    internal static unsafe void CopyTypedArray(NativeTypedArray* @this, NativeTypedArray* other)
    {
        if (TryAllocateList(@this, (uint)((Last(other) - First(other)) / 20)))
        {
            *(int*)((nint)@this + 8) = (int)UninitializedCopy(@this, (StridedSlot*)First(other), (StridedSlot*)Last(other), (StridedSlot*)First(@this));
        }
    }

    internal static unsafe void ConstructCopy(NativeTypedArray* target, NativeTypedArray* source)
    {
        CopyTypedArray(target, source);
    }

    internal static unsafe void CopySecondTypedArray(NativeSecondTypedArray* @this, NativeSecondTypedArray* other)
    {
        if (TryAllocateArray(@this, (uint)(Last(other) - First(other) >> 4)))
        {
            *(int*)((nint)@this + 8) = (int)UninitializedCopy(@this, (NativeTypedArray*)First(other), (NativeTypedArray*)Last(other), (NativeTypedArray*)First(@this));
        }
    }

    internal static unsafe void ConstructCopy(NativeSecondTypedArray* target, NativeSecondTypedArray* source)
    {
        CopySecondTypedArray(target, source);
    }

    internal static unsafe void AssignValueSlot(NativeValueSlot* @this, NativeValueSlot* other)
    {
        if (TryAllocateRecord(@this, (uint)(Last(other) - First(other)) / 4u, 4))
        {
            for (int item = First(other); item != Last(other); item += 4)
            {
                AddObject((NativeHandleWrapper*)Last(@this), (NativeHandleWrapper*)item);
                *(int*)((nint)@this + 8) = Last(@this) + 4;
            }
        }
    }

    internal static unsafe void ConstructCopy(NativeValueSlot* target, NativeValueSlot* source)
    {
        AssignValueSlot(target, source);
    }

    /// <summary>
    /// Range destroyers: each element gives back what it owns, in place.
    /// </summary>
    internal static unsafe void DestroyRange(NativePlainVector* first, NativePlainVector* last, PlainVectorAllocator* allocator)
    {
        for (; first != last; first = (NativePlainVector*)((nint)first + 16))
        {
            NativePlainVector.Destroy(first);
        }
    }

    internal static unsafe void DestroyElementRange(uint first, int last, PlainVectorAllocator* allocator)
    {
        DestroyRange((NativePlainVector*)first, (NativePlainVector*)last, allocator);
    }

    internal static unsafe void DestroyRange(StridedSlot* first, StridedSlot* last, StridedSlotAllocator* allocator, NativeArgument tag)
    {
        for (; first != last; first = (StridedSlot*)((nint)first + 20))
        {
            ReleaseObject((NativeHandleWrapper*)first);
            NativeIntVector.Destroy((NativeIntVector*)((nint)first + 4));
        }
    }

    internal static unsafe void DestroyTypedRange(uint first, int last, StridedSlotAllocator* allocator, NativeArgument tag)
    {
        DestroyRange((StridedSlot*)first, (StridedSlot*)last, allocator, tag);
    }

    /// <summary>
    /// The elements of this vector are 4-byte wrappers.
    /// </summary>
    internal static unsafe void DestroyVectorRange(NativeVector* vector, uint first, int last)
    {
        for (; first != (uint)last; first += 4)
        {
            ReleaseObject((NativeHandleWrapper*)first);
        }
    }

    internal static unsafe void DestroyValueSlot(NativeValueSlot* slot)
    {
        DestroyEntryRange(slot, (NativeValueSlot*)((nint)slot + 16), (ValueSlotAllocator*)slot, default(NativeArgument));
    }

    /// <summary>
    /// The tree's nodes are destroyed from the root (the head node's +4), then the head node is
    /// freed and the head and count fields are zeroed.
    /// </summary>
    internal static unsafe void DestroyTreeStorage(NativeTreeStorage* storage)
    {
        if (*(int*)((nint)storage + 4) != 0)
        {
            DestroyTree(storage, (NativeTree.Node*)*(int*)GetBlockEntries(storage));
            ReleaseMemory((void*)*(int*)((nint)storage + 4));
        }
        *(int*)((nint)storage + 4) = 0;
        *(int*)((nint)storage + 8) = 0;
    }

    /// <summary>
    /// clear(): the elements are destroyed and end goes back to begin; the block is kept.
    /// </summary>
    internal static unsafe void Clear(NativeElementArray* target)
    {
        DestroyRange((NativePlainVector*)First(target), (NativePlainVector*)Last(target), (PlainVectorAllocator*)target);
        *(int*)((nint)target + 8) = First(target);
    }

    internal static unsafe void Clear(NativePlainVector* target)
    {
        *(int*)((nint)target + 8) = First(target);
    }

    internal static unsafe void Clear(NativeSecondTypedArray* target)
    {
        DestroyListRange((NativeTypedArray*)First(target), (NativeTypedArray*)Last(target), (TypedArrayAllocator*)target, default(NativeArgument));
        *(int*)((nint)target + 8) = First(target);
    }

    internal static unsafe void Clear(NativeTypedArray* target)
    {
        DestroyRange((StridedSlot*)First(target), (StridedSlot*)Last(target), (StridedSlotAllocator*)target, default(NativeArgument));
        *(int*)((nint)target + 8) = First(target);
    }

    /// <summary>
    /// Slots that keep a GCHandle in their first 4 bytes: CreateHandle makes one with a null
    /// target, DestroyHandle frees it and zeroes the slot.
    /// </summary>
    internal static unsafe void CreateHandle(BucketHandle* handle)
    {
        AllocHandle((HandleSlot*)handle);
    }

    internal static unsafe void CreateHandle(EntryHandle* handle)
    {
        AllocHandle((HandleSlot*)handle);
    }

    internal static unsafe void CreateHandle(SlotHandle* handle)
    {
        AllocHandle((HandleSlot*)handle);
    }

    internal static unsafe void DestroyHandle(BucketHandle* handle)
    {
        FreeHandleSlot((HandleSlot*)handle);
    }

    internal static unsafe void DestroyHandle(EntryHandle* handle)
    {
        FreeHandleSlot((HandleSlot*)handle);
    }

    internal static unsafe void DestroyHandle(SlotHandle* handle)
    {
        FreeHandleSlot((HandleSlot*)handle);
    }

    internal static unsafe NativeHandleRef* SetHandleRefTarget(NativeHandleRef* @this, object value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)@this);
        handle.Target = value;
        return @this;
    }

    /// <summary>
    /// An 8-byte entry: the 4-byte value at +0 is copied, the handle at +4 assigned.
    /// </summary>
    internal static unsafe NativeHandleEntry* AssignHandleEntry(NativeHandleEntry* @this, NativeHandleEntry* obj)
    {
        *(int*)@this = *(int*)obj;
        AssignHandle((HandleSlot*)((nint)@this + 4), (HandleSlot*)((nint)obj + 4));
        return @this;
    }
}
