/*
 * Manages native-memory containers built from 16-byte records, plus 20-byte slots and tree nodes
 * reached at fixed byte offsets. In each 16-byte record, the words at +4, +8 and +12 hold the
 * begin, used-end and capacity-end addresses of a heap block. The TryAllocate helpers zero a
 * record and then fill those three words. The Assign*Buffer methods copy one record's contents
 * into another by overwriting, extending or reallocating the target block. The Destroy, Free,
 * Clear and Release helpers walk ranges, release nested blocks and handles through ReleaseMemory
 * and ReleaseObject, and then zero the three words. Addresses are read and written as 32-bit ints,
 * so every layout here assumes 4-byte pointers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// The accessors below only compute an address at a fixed byte offset from the given pointer,
    /// or reinterpret it; none of them reads or writes memory.
    /// </summary>
    internal static unsafe sbyte* GetByteAt29(NodeHeader* node)
    {
        return (sbyte*)((nint)node + 29);
    }

    internal static unsafe NodeHeader** GetFirstSlot(NodeHeader* node)
    {
        return (NodeHeader**)node;
    }

    internal static unsafe NodeHeader** GetSlotRef4(NodeHeader* node)
    {
        return (NodeHeader**)((nint)node + 4);
    }

    internal static unsafe NodeHeader** GetSlotRef8(NodeHeader* node)
    {
        return (NodeHeader**)((nint)node + 8);
    }

    internal static unsafe int* AsIntPointer(RawWord* word)
    {
        return (int*)word;
    }

    /// <summary>
    /// The count argument is not read; the whole block goes to ReleaseMemory, as in FreeNodeBlock,
    /// FreeEntryBlock and FreeListBlock.
    /// </summary>
    internal static unsafe void FreeBlock(BlockAllocator* allocator, NodeHeader* block, uint count)
    {
        ReleaseMemory((void*)block);
    }

    internal static unsafe sbyte* GetByteAt17(TreeNode* node)
    {
        return (sbyte*)((nint)node + 17);
    }

    internal static unsafe TreeNode** GetFirstSlot(TreeNode* node)
    {
        return (TreeNode**)node;
    }

    internal static unsafe TreeNode** GetSlotRef4(TreeNode* node)
    {
        return (TreeNode**)((nint)node + 4);
    }

    internal static unsafe TreeNode** GetSlotRef8(TreeNode* node)
    {
        return (TreeNode**)((nint)node + 8);
    }

    /// <summary>
    /// Reads the 32-bit address stored at header+4 and returns the address 4 bytes into the node it
    /// names, so the caller gets a reference to that node's +4 field rather than its value.
    /// Example: if header+4 holds 4096, the result is 4100.
    /// </summary>
    internal static unsafe TreeNode** GetEndRef(TreeHeader* header)
    {
        return (TreeNode**)(*(int*)((nint)header + 4) + 4);
    }

    internal static unsafe void FreeNodeBlock(NodeAllocator* allocator, TreeNode* block, uint count)
    {
        ReleaseMemory((void*)block);
    }

    /// <summary>
    /// Each Reset/Release pair below calls CreateHandle or DestroyHandle on the handle in place and
    /// returns the same pointer, so calls can be chained.
    /// </summary>
    internal static unsafe BucketHandle* ResetBucket(BucketHandle* handle)
    {
        CreateHandle(handle);
        return handle;
    }

    internal static unsafe BucketHandle* ReleaseBucket(BucketHandle* handle)
    {
        DestroyHandle(handle);
        return handle;
    }

    internal static unsafe EntryHandle* ResetEntryHandle(EntryHandle* handle)
    {
        CreateHandle(handle);
        return handle;
    }

    internal static unsafe EntryHandle* ReleaseEntryHandle(EntryHandle* handle)
    {
        DestroyHandle(handle);
        return handle;
    }

    internal static unsafe SlotHandle* ResetSlotHandle(SlotHandle* handle)
    {
        CreateHandle(handle);
        return handle;
    }

    internal static unsafe SlotHandle* ReleaseSlotHandle(SlotHandle* handle)
    {
        DestroyHandle(handle);
        return handle;
    }

    /// <summary>
    /// Forwards to DestroyBufferRange, passing the destroyer pointer as the allocator argument and
    /// a default tag.
    /// </summary>
    internal static unsafe void DestroyRange(RangeDestroyer* destroyer, NativeElementArray* first, NativeElementArray* last)
    {
        DestroyBufferRange(first, last, (EntryAllocator*)destroyer, default(NativeArgument));
    }

    internal static unsafe void FreeEntryBlock(EntryAllocator* allocator, NativeElementArray* block, uint count)
    {
        ReleaseMemory((void*)block);
    }

    internal static unsafe sbyte* GetByteAt28(ByteAccessor28* accessor)
    {
        return (sbyte*)((nint)accessor + 28);
    }

    internal static unsafe sbyte* GetByteAt24(ByteAccessor24* accessor)
    {
        return (sbyte*)((nint)accessor + 24);
    }

    internal static unsafe sbyte* GetNodeFlag17(NodeAccessor* node)
    {
        return (sbyte*)((nint)node + 17);
    }

    /// <summary>
    /// Same address computation as GetEndRef: the +4 field inside the node whose address is stored
    /// at header+4.
    /// </summary>
    internal static unsafe NodeAccessor** GetNodeArrayRef(NodeArrayHeader* header)
    {
        return (NodeAccessor**)(*(int*)((nint)header + 4) + 4);
    }

    internal static unsafe sbyte* GetByteAt28(NodeHeader* node)
    {
        return (sbyte*)((nint)node + 28);
    }

    internal static unsafe sbyte* GetByteAt16(TreeNode* node)
    {
        return (sbyte*)((nint)node + 16);
    }

    /// <summary>
    /// Frees a linked set of nodes. A zero byte at +17 marks a node to free, and a nonzero byte
    /// stops the walk. For each node it first recurses into the node stored at +8, then follows the
    /// node stored at +0 in the loop. Recursion depth therefore grows only along +8 links.
    /// </summary>
    internal static unsafe void DestroyTree(TreeHeader* header, TreeNode* node)
    {
        TreeNode* next = node;
        if (*(sbyte*)((nint)node + 17) == 0)
        {
            do
            {
                DestroyTree(header, (TreeNode*)*(int*)((nint)next + 8));
                // At this point next still equals node, so the +0 link must be read here, before
                // ReleaseMemory frees that memory.
                next = (TreeNode*)*(int*)next;
                ReleaseMemory((void*)node);
                node = next;
            }
            while (*(sbyte*)((nint)next + 17) == 0);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreEqual(RawPair* left, RawPair* right)
    {
        // Compares only the first 32-bit word of each pair and returns true when those words
        // differ.
        return *(int*)left != *(int*)right;
    }

    internal static unsafe sbyte* GetByteAt16(NodeAccessor* node)
    {
        return (sbyte*)((nint)node + 16);
    }

    /// <summary>
    /// Same walk as DestroyTree, but each node's handle at +12 goes to ReleaseObject before the
    /// node memory is freed, since the handle lives inside that memory.
    /// </summary>
    internal static unsafe void DestroyTreeWithValues(NodeArrayHeader* header, NodeAccessor* node)
    {
        NodeAccessor* next = node;
        if (*(sbyte*)((nint)node + 17) == 0)
        {
            do
            {
                DestroyTreeWithValues(header, (NodeAccessor*)*(int*)((nint)next + 8));
                next = (NodeAccessor*)*(int*)next;
                ReleaseObject((NativeHandleWrapper*)((nint)node + 12));
                ReleaseMemory((void*)node);
                node = next;
            }
            while (*(sbyte*)((nint)next + 17) == 0);
        }
    }

    /// <summary>
    /// Releases only the handle stored at +12 of the node; the node memory stays allocated and the
    /// handle argument is not read.
    /// </summary>
    internal static unsafe void DestroyValue(ValueHandle* handle, NodeAccessor* node)
    {
        ReleaseObject((NativeHandleWrapper*)((nint)node + 12));
    }

    /// <summary>
    /// Adds one record per outer element of source and sizes each new record's inner vector to that
    /// element's length; the pairs themselves are not copied here. Example: storage holding 3
    /// records (end minus begin is 48) and a source of 2 gives Resize(storage, 5), and records 3
    /// and 4 are sized to source[0].Length and source[1].Length. A null source does nothing; a null
    /// inner element throws NullReferenceException when its Length is read.
    /// </summary>
    internal static unsafe void AssignNestedPairs(KeyValuePair<string, int[]>[][][] source, PairStorage* storage)
    {
        if (source != null)
        {
            uint index;
            int offset;
            uint count = (uint)source.Length;
            // Existing record count: used-end minus begin, divided by the 16-byte record size
            // through >> 4.
            uint existing = (uint)(*(int*)((nint)storage + 8) - *(int*)((nint)storage + 4) >> 4);
            // Resize receives the combined count before any new record is written.
            Resize(storage, existing + count);
            index = 0u;
            if (0u < count)
            {
                // Byte offset of the first added record from begin. Begin itself is reread from
                // storage+4 on every pass, so the records are found in whatever block Resize left.
                offset = (int)existing * 16;
                do
                {
                    ResizeVectorOfVectors(*(int*)((nint)storage + 4) + offset, (uint)source[(int)index].Length);
                    index = index + 1u;
                    offset = offset + 16;
                }
                while (index < count);
            }
        }
    }

    /// <summary>
    /// Assigns records one by one with Assign, stepping 16 bytes on both sides. Returns the address
    /// just past the last written record, or destination itself when the range is empty.
    /// </summary>
    internal static unsafe NativeIntVector* CopyValueRange(NativeIntVector* first, NativeIntVector* last, NativeIntVector* destination)
    {
        NativeIntVector* source;
        NativeIntVector* target = destination;
        source = first;
        if ((nint)first != (nint)last)
        {
            do
            {
                Assign(target, source);
                target = (NativeIntVector*)((nint)target + 16);
                source = (NativeIntVector*)((nint)source + 16);
            }
            while ((nint)source != (nint)last);
        }
        return target;
    }

    /// <summary>
    /// Releases each record's buffer and zeroes its three words, but leaves the records themselves
    /// in place. current points at the +4 word of the record being cleared, so the loop ends when
    /// current minus 4 reaches last. Example: first 256 and last 288 clears the records at 256 and
    /// 272.
    /// </summary>
    internal static unsafe void ClearValueRange(NativeIntVector* first, NativeIntVector* last, IntVectorAllocator* allocator)
    {
        if ((nint)first != (nint)last)
        {
            NativeIntVector* current = (NativeIntVector*)((nint)first + 4);
            do
            {
                uint buffer = (uint)*(int*)current;
                if (buffer != 0u)
                {
                    // A record with no buffer (zero begin) is only zeroed.
                    ReleaseMemory((void*)buffer);
                }
                *(int*)current = 0;
                *(int*)((nint)current + 4) = 0;
                *(int*)((nint)current + 8) = 0;
                current = (NativeIntVector*)((nint)current + 16);
            }
            while ((nint)current - 4 != (nint)last);
        }
    }

    /// <summary>
    /// Walks back to front: source and target each step back 16 bytes before every SwapBufferNodes
    /// call. Each source record ends up holding the target's previous block. Returns the start of
    /// the filled destination range, or destination when the range is empty.
    /// </summary>
    internal static unsafe NativeElementArray* MoveBufferBackward(NativeElementArray* first, NativeElementArray* last, NativeElementArray* destination)
    {
        NativeElementArray* source;
        NativeElementArray* target = destination;
        source = last;
        if ((nint)first != (nint)last)
        {
            do
            {
                source = (NativeElementArray*)((nint)source - 16);
                target = (NativeElementArray*)((nint)target - 16);
                SwapBufferNodes(target, source);
            }
            while ((nint)source != (nint)first);
        }
        return target;
    }

    /// <summary>
    /// Forward counterpart that assigns each record with AssignSlotBuffer instead of swapping, so
    /// the source records keep their contents; returns the end of the written range.
    /// </summary>
    internal static unsafe NativePlainVector* CopySlotRangeForward(NativePlainVector* first, NativePlainVector* last, NativePlainVector* destination)
    {
        NativePlainVector* source;
        NativePlainVector* target = destination;
        source = first;
        if ((nint)first != (nint)last)
        {
            do
            {
                AssignSlotBuffer(target, source);
                target = (NativePlainVector*)((nint)target + 16);
                source = (NativePlainVector*)((nint)source + 16);
            }
            while ((nint)source != (nint)last);
        }
        return target;
    }

    /// <summary>
    /// Same back-to-front swap walk as MoveBufferBackward, using SwapSlots on 16-byte plain
    /// records.
    /// </summary>
    internal static unsafe NativePlainVector* MoveSlotRangeBackward(NativePlainVector* first, NativePlainVector* last, NativePlainVector* destination)
    {
        NativePlainVector* source;
        NativePlainVector* target = destination;
        source = last;
        if ((nint)first != (nint)last)
        {
            do
            {
                source = (NativePlainVector*)((nint)source - 16);
                target = (NativePlainVector*)((nint)target - 16);
                SwapSlots(target, source);
            }
            while ((nint)source != (nint)first);
        }
        return target;
    }

    /// <summary>
    /// Swapping a byte with itself is skipped; otherwise the two bytes exchange values.
    /// </summary>
    internal static unsafe void SwapBytes(sbyte* left, sbyte* right)
    {
        if ((nint)left != (nint)right)
        {
            sbyte value = *left;
            *left = *right;
            *right = value;
        }
    }

    internal static unsafe void CopyStridedRange(StridedSlot* first, StridedSlot* last, StridedSlot* value)
    {
        StridedSlot* current = first;
        if ((nint)first != (nint)last)
        {
            // Every slot receives the same value. Its first 4 bytes go through MergeObjects, and
            // the 16 bytes from +4 go through Assign.
            StridedSlot* valueTail = (StridedSlot*)((nint)value + 4);
            do
            {
                MergeObjects((NativeHandleWrapper*)current, (NativeHandleWrapper*)value);
                Assign((NativeIntVector*)((nint)current + 4), (NativeIntVector*)valueTail);
                // Slots are 20 bytes: a 4-byte handle followed by a 16-byte record, which is why
                // value is offset by 4 above.
                current = (StridedSlot*)((nint)current + 20);
            }
            while ((nint)current != (nint)last);
        }
    }

    /// <summary>
    /// Destroys every list record between begin and used-end, frees the block, then zeroes begin,
    /// used-end and capacity-end. A storage whose begin is already zero is only zeroed, so a second
    /// call just rewrites zeros.
    /// </summary>
    internal static unsafe void FreeArrayStorage(NativeSecondTypedArray* storage)
    {
        uint first = (uint)*(int*)((nint)storage + 4);
        if (first != 0u)
        {
            DestroyListRange((NativeTypedArray*)first, (NativeTypedArray*)*(int*)((nint)storage + 8), (TypedArrayAllocator*)storage, default(NativeArgument));
            ReleaseMemory((void*)*(int*)((nint)storage + 4));
        }
        *(int*)((nint)storage + 4) = 0;
        *(int*)((nint)storage + 8) = 0;
        *(int*)((nint)storage + 12) = 0;
    }

    /// <summary>
    /// Same steps as FreeArrayStorage for a list of 20-byte slots, whose elements are destroyed
    /// with DestroyRange.
    /// </summary>
    internal static unsafe void FreeListStorage(NativeTypedArray* list)
    {
        uint first = (uint)*(int*)((nint)list + 4);
        if (first != 0u)
        {
            DestroyRange((StridedSlot*)first, (StridedSlot*)*(int*)((nint)list + 8), (StridedSlotAllocator*)list, default(NativeArgument));
            ReleaseMemory((void*)*(int*)((nint)list + 4));
        }
        *(int*)((nint)list + 4) = 0;
        *(int*)((nint)list + 8) = 0;
        *(int*)((nint)list + 12) = 0;
    }

    /// <summary>
    /// The three words are zeroed first, so a zero count leaves an empty record and returns false
    /// without allocating. On success, begin and used-end both point at the new block and
    /// capacity-end at block plus count times 16. For count 3, capacity-end is block plus 48.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryAllocateArray(NativeSecondTypedArray* array, uint count)
    {
        *(int*)((nint)array + 4) = 0;
        *(int*)((nint)array + 8) = 0;
        *(int*)((nint)array + 12) = 0;
        if (count == 0u)
        {
            return false;
        }
        // 268435455 is the largest count whose byte size still fits in 32 bits: 268435455 * 16 =
        // 4294967280. Larger counts go to ThrowLengthError() before any allocation is attempted.
        if (268435455u < count)
        {
            ThrowLengthError();
        }
        NativeTypedArray* block = Allocate((TypedArrayAllocator*)array, count);
        *(int*)((nint)array + 4) = (int)block;
        *(int*)((nint)array + 8) = (int)block;
        *(int*)((nint)array + 12) = (int)((int)count * 16 + (nint)block);
        return true;
    }

    /// <summary>
    /// Same steps as FreeArrayStorage: destroy the list records in use, free the block, zero the
    /// three words.
    /// </summary>
    internal static unsafe void ClearArrayStorage(NativeSecondTypedArray* storage)
    {
        uint first = (uint)*(int*)((nint)storage + 4);
        if (first != 0u)
        {
            DestroyListRange((NativeTypedArray*)first, (NativeTypedArray*)*(int*)((nint)storage + 8), (TypedArrayAllocator*)storage, default(NativeArgument));
            ReleaseMemory((void*)*(int*)((nint)storage + 4));
        }
        *(int*)((nint)storage + 4) = 0;
        *(int*)((nint)storage + 8) = 0;
        *(int*)((nint)storage + 12) = 0;
    }

    /// <summary>
    /// Works like TryAllocateArray but with 20-byte slots, so for count 3 capacity-end is block
    /// plus 60.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryAllocateList(NativeTypedArray* list, uint count)
    {
        *(int*)((nint)list + 4) = 0;
        *(int*)((nint)list + 8) = 0;
        *(int*)((nint)list + 12) = 0;
        if (count == 0u)
        {
            return false;
        }
        // 214748364 is the largest count whose byte size still fits in 32 bits: 214748364 * 20 =
        // 4294967280. Larger counts go to ThrowListLengthError() before any allocation is attempted.
        if (214748364u < count)
        {
            ThrowListLengthError();
        }
        StridedSlot* block = Allocate((StridedSlotAllocator*)list, count);
        *(int*)((nint)list + 4) = (int)block;
        *(int*)((nint)list + 8) = (int)block;
        *(int*)((nint)list + 12) = (int)((int)count * 20 + (nint)block);
        return true;
    }

    /// <summary>
    /// Same steps as FreeListStorage.
    /// </summary>
    internal static unsafe void ClearListStorage(NativeTypedArray* list)
    {
        uint first = (uint)*(int*)((nint)list + 4);
        if (first != 0u)
        {
            DestroyRange((StridedSlot*)first, (StridedSlot*)*(int*)((nint)list + 8), (StridedSlotAllocator*)list, default(NativeArgument));
            ReleaseMemory((void*)*(int*)((nint)list + 4));
        }
        *(int*)((nint)list + 4) = 0;
        *(int*)((nint)list + 8) = 0;
        *(int*)((nint)list + 12) = 0;
    }

    /// <summary>
    /// Forwards to DestroyListRange with the owner as allocator. Each record in the range has its
    /// block destroyed and its words zeroed, but the records' own memory is not freed.
    /// </summary>
    internal static unsafe void DisposeArrayRange(NativeSecondTypedArray* owner, NativeTypedArray* first, NativeTypedArray* last)
    {
        DestroyListRange(first, last, (TypedArrayAllocator*)owner, default(NativeArgument));
    }

    internal static unsafe void FreeListBlock(TypedArrayAllocator* allocator, NativeTypedArray* block, uint count)
    {
        ReleaseMemory((void*)block);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreEqualRaw(RawPairB* left, RawPairB* right)
    {
        return *(int*)left != *(int*)right;
    }

    /// <summary>
    /// Like AssignNestedPairs, but copies the values. Each new record is reserved for its current
    /// count plus the inner array's length and then filled by AppendAll. A null inner array leaves
    /// its new record as Resize made it; a null source does nothing.
    /// </summary>
    internal static unsafe void AssignIntArrays(int[][] source, IntArrayStorage* storage)
    {
        if (source != null)
        {
            NativeIntVector* slot;
            uint index;
            int[] inner;
            int offset;
            uint count = (uint)source.Length;
            uint existing = (uint)(*(int*)((nint)storage + 8) - *(int*)((nint)storage + 4) >> 4);
            Resize(storage, existing + count);
            index = 0u;
            if (0u < count)
            {
                offset = (int)existing * 16;
                do
                {
                    // Address of the current new record, computed from begin reread after Resize.
                    slot = (NativeIntVector*)(*(int*)((nint)storage + 4) + offset);
                    inner = source[(int)index];
                    if (inner != null)
                    {
                        // The record's current count in ints is (used-end minus begin) >> 2.
                        // Adding inner.Length reserves room for all appended values at once.
                        // Example: a record holding 2 ints with an inner array of 3 is reserved to
                        // 5.
                        Reserve(slot, (uint)(inner.Length + (*(int*)((nint)slot + 8) - *(int*)((nint)slot + 4) >> 2)));
                        AppendAll((IEnumerable<int>)inner, slot);
                    }
                    index = index + 1u;
                    offset = offset + 16;
                }
                while (index < count);
            }
        }
    }

    /// <summary>
    /// Adds one record per outer element and sizes each new inner string vector to that element's
    /// length; strings are not copied here. A null inner element throws when its Length is read.
    /// </summary>
    internal static unsafe void AssignStringArrays(string[][] source, StringArrayStorage* storage)
    {
        if (source != null)
        {
            uint index;
            int offset;
            uint count = (uint)source.Length;
            uint existing = (uint)(*(int*)((nint)storage + 8) - *(int*)((nint)storage + 4) >> 4);
            Resize(storage, existing + count);
            index = 0u;
            if (0u < count)
            {
                offset = (int)existing * 16;
                do
                {
                    ResizeStringVector(*(int*)((nint)storage + 4) + offset, (uint)source[(int)index].Length);
                    index = index + 1u;
                    offset = offset + 16;
                }
                while (index < count);
            }
        }
    }

    /// <summary>
    /// Destroys each 16-byte record in [first, last). For each one, its inner list range goes
    /// through DestroyListRange, its block is freed, and its three words are zeroed. The cleanup
    /// and tag arguments are not read.
    /// </summary>
    internal static unsafe void DestroyArrayRangeWithCleanup(NativeSecondTypedArray* first, NativeSecondTypedArray* last, SecondTypedArrayAllocator* cleanup, NativeArgument tag)
    {
        if ((nint)first != (nint)last)
        {
            do
            {
                uint begin = (uint)*(int*)((nint)first + 4);
                if (begin != 0u)
                {
                    DestroyListRange((NativeTypedArray*)begin, (NativeTypedArray*)*(int*)((nint)first + 8), (TypedArrayAllocator*)first, default(NativeArgument));
                    ReleaseMemory((void*)*(int*)((nint)first + 4));
                }
                *(int*)((nint)first + 4) = 0;
                *(int*)((nint)first + 8) = 0;
                *(int*)((nint)first + 12) = 0;
                first = (NativeSecondTypedArray*)((nint)first + 16);
            }
            while ((nint)first != (nint)last);
        }
    }

    /// <summary>
    /// Two levels. Each record's block holds 4-byte handles, and each handle is passed to
    /// ReleaseObject in order before the block is freed and the record's words are zeroed. A record
    /// with zero begin is only zeroed.
    /// </summary>
    internal static unsafe void DestroyEntryRange(NativeValueSlot* first, NativeValueSlot* last, ValueSlotAllocator* allocator, NativeArgument tag)
    {
        if ((nint)first != (nint)last)
        {
            do
            {
                NativeHandleWrapper* item;
                NativeHandleWrapper* end;
                uint begin = (uint)*(int*)((nint)first + 4);
                if (begin != 0u)
                {
                    end = (NativeHandleWrapper*)*(int*)((nint)first + 8);
                    item = (NativeHandleWrapper*)begin;
                    if ((nint)item != (nint)end)
                    {
                        do
                        {
                            ReleaseObject(item);
                            item = (NativeHandleWrapper*)((nint)item + 4);
                        }
                        while ((nint)item != (nint)end);
                    }
                    ReleaseMemory((void*)*(int*)((nint)first + 4));
                }
                *(int*)((nint)first + 4) = 0;
                *(int*)((nint)first + 8) = 0;
                *(int*)((nint)first + 12) = 0;
                first = (NativeValueSlot*)((nint)first + 16);
            }
            while ((nint)first != (nint)last);
        }
    }

    /// <summary>
    /// Three levels. Each outer record's block holds 16-byte inner records. Each inner record's
    /// buffer at +4 is freed and its words zeroed. Then the outer block is freed and the outer
    /// record's words are zeroed.
    /// </summary>
    internal static unsafe void DestroyBufferRange(NativeElementArray* first, NativeElementArray* last, EntryAllocator* allocator, NativeArgument tag)
    {
        if ((nint)first != (nint)last)
        {
            do
            {
                NativePlainVector* item;
                uint itemBuffer;
                NativePlainVector* end;
                uint begin = (uint)*(int*)((nint)first + 4);
                if (begin != 0u)
                {
                    end = (NativePlainVector*)*(int*)((nint)first + 8);
                    item = (NativePlainVector*)begin;
                    if ((nint)item != (nint)end)
                    {
                        do
                        {
                            itemBuffer = (uint)*(int*)((nint)item + 4);
                            if (itemBuffer != 0u)
                            {
                                ReleaseMemory((void*)itemBuffer);
                            }
                            *(int*)((nint)item + 4) = 0;
                            *(int*)((nint)item + 8) = 0;
                            *(int*)((nint)item + 12) = 0;
                            item = (NativePlainVector*)((nint)item + 16);
                        }
                        while ((nint)item != (nint)end);
                    }
                    ReleaseMemory((void*)*(int*)((nint)first + 4));
                }
                *(int*)((nint)first + 4) = 0;
                *(int*)((nint)first + 8) = 0;
                *(int*)((nint)first + 12) = 0;
                first = (NativeElementArray*)((nint)first + 16);
            }
            while ((nint)first != (nint)last);
        }
    }

    /// <summary>
    /// Same back-to-front swap walk as MoveBufferBackward, for records holding lists; returns the
    /// start of the filled destination range.
    /// </summary>
    internal static unsafe NativeSecondTypedArray* MoveArrayBackward(NativeSecondTypedArray* first, NativeSecondTypedArray* last, NativeSecondTypedArray* destination)
    {
        NativeSecondTypedArray* source;
        NativeSecondTypedArray* target = destination;
        source = last;
        if ((nint)first != (nint)last)
        {
            do
            {
                source = (NativeSecondTypedArray*)((nint)source - 16);
                target = (NativeSecondTypedArray*)((nint)target - 16);
                SwapSlots(target, source);
            }
            while ((nint)source != (nint)first);
        }
        return target;
    }

    /// <summary>
    /// Assigns 16-byte list records forward with AssignListBuffer and returns the address just past
    /// the last written record.
    /// </summary>
    internal static unsafe NativeTypedArray* CopyListRange(NativeTypedArray* first, NativeTypedArray* last, NativeTypedArray* destination)
    {
        NativeTypedArray* source;
        NativeTypedArray* target = destination;
        source = first;
        if ((nint)first != (nint)last)
        {
            do
            {
                AssignListBuffer(target, source);
                target = (NativeTypedArray*)((nint)target + 16);
                source = (NativeTypedArray*)((nint)source + 16);
            }
            while ((nint)source != (nint)last);
        }
        return target;
    }

    /// <summary>
    /// Same back-to-front swap walk as MoveBufferBackward, for list records.
    /// </summary>
    internal static unsafe NativeTypedArray* MoveListBackward(NativeTypedArray* first, NativeTypedArray* last, NativeTypedArray* destination)
    {
        NativeTypedArray* source;
        NativeTypedArray* target = destination;
        source = last;
        if ((nint)first != (nint)last)
        {
            do
            {
                source = (NativeTypedArray*)((nint)source - 16);
                target = (NativeTypedArray*)((nint)target - 16);
                SwapSlots(target, source);
            }
            while ((nint)source != (nint)first);
        }
        return target;
    }

    internal static unsafe void AssignWithRollback(EntryAllocator* allocator, NativeElementArray* target, NativeElementArray* source)
    {
        NativeElementArray* saved = target;
        void* block = (void*)target;
        // completed is set only after the assignment returns. The finally block calls PlacementDelete with the
        // target only when the assignment threw. A null target skips the assignment and still
        // counts as completed.
        bool completed = false;
        try
        {
            if (target != null)
            {
                ConstructCopy(target, source);
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                PlacementDelete((void*)saved, block);
            }
        }
    }

    /// <summary>
    /// Destroys the plain inner records between begin and used-end, frees the block and zeroes the
    /// three words; the allocator argument is not read.
    /// </summary>
    internal static unsafe void ReleaseEntryBuffer(EntryAllocator* allocator, NativeElementArray* buffer)
    {
        uint first = (uint)*(int*)((nint)buffer + 4);
        if (first != 0u)
        {
            DestroyRange((NativePlainVector*)first, (NativePlainVector*)*(int*)((nint)buffer + 8), (PlainVectorAllocator*)buffer);
            ReleaseMemory((void*)*(int*)((nint)buffer + 4));
        }
        *(int*)((nint)buffer + 4) = 0;
        *(int*)((nint)buffer + 8) = 0;
        *(int*)((nint)buffer + 12) = 0;
    }

    /// <summary>
    /// Copy-assigns source's records into target. Self-assignment does nothing and an empty source
    /// clears target. Otherwise, if target already holds enough records, the first ones are
    /// overwritten and the surplus is destroyed. If only its capacity suffices, the held ones are
    /// overwritten and the rest are built in place after them. If neither holds, the block is freed
    /// and a new one sized exactly to the source is filled. Returns target.
    /// </summary>
    internal static unsafe NativeElementArray* AssignBuffer(NativeElementArray* target, NativeElementArray* source)
    {
        if ((nint)target != (nint)source)
        {
            int sourceEnd = *(int*)((nint)source + 8);
            int sourceBegin = *(int*)((nint)source + 4);
            int sourceCount = sourceEnd - sourceBegin >> 4;
            if (sourceCount == 0)
            {
                Clear(target);
            }
            else
            {
                int targetEnd = *(int*)((nint)target + 8);
                int targetBegin = *(int*)((nint)target + 4);
                int targetCount = targetEnd - targetBegin >> 4;
                if ((uint)sourceCount <= (uint)targetCount)
                {
                    // Example: source 2, target 3. Two records are overwritten and
                    // CopySlotRangeForward returns begin+32. The third record, from there to
                    // used-end, is destroyed, and used-end then becomes begin + 2*16.
                    DestroyRange(CopySlotRangeForward((NativePlainVector*)sourceBegin, (NativePlainVector*)sourceEnd, (NativePlainVector*)targetBegin), (NativePlainVector*)*(int*)((nint)target + 8), (PlainVectorAllocator*)target);
                    *(int*)((nint)target + 8) = (*(int*)((nint)source + 8) - *(int*)((nint)source + 4) >> 4) * 16 + *(int*)((nint)target + 4);
                }
                else
                {
                    int capacity;
                    if (targetBegin == 0)
                    {
                        capacity = 0;
                    }
                    else
                    {
                        // A zero begin means there is no block, so capacity is taken as zero
                        // without reading capacity-end.
                        capacity = *(int*)((nint)target + 12) - targetBegin >> 4;
                    }
                    if ((uint)sourceCount <= (uint)capacity)
                    {
                        int sourceFirst = *(int*)((nint)source + 4);
                        // Splits the source at the target's current count. Example: source 5,
                        // target 3 with capacity 8. Records 0 to 2 are assigned over the existing
                        // ones, records 3 and 4 are built after the old used-end, and used-end is
                        // set to what UninitializedCopy returns.
                        NativePlainVector* sourceMiddle = (NativePlainVector*)(targetCount * 16 + sourceFirst);
                        CopySlotRangeForward((NativePlainVector*)sourceFirst, sourceMiddle, (NativePlainVector*)targetBegin);
                        *(int*)((nint)target + 8) = (int)UninitializedCopy(target, sourceMiddle, (NativePlainVector*)*(int*)((nint)source + 8), (NativePlainVector*)*(int*)((nint)target + 8));
                    }
                    else
                    {
                        // The old elements are destroyed and their block freed before the new
                        // allocation is made, so the two blocks are never held at the same time.
                        if (targetBegin != 0)
                        {
                            DestroyRange((NativePlainVector*)targetBegin, (NativePlainVector*)targetEnd, (PlainVectorAllocator*)target);
                            ReleaseMemory((void*)*(int*)((nint)target + 4));
                        }
                        uint newCount = (uint)(*(int*)((nint)source + 8) - *(int*)((nint)source + 4) >> 4);
                        // The end field is written only when TryAllocate returns true.
                        if (TryAllocate(target, newCount))
                        {
                            *(int*)((nint)target + 8) = (int)UninitializedCopy(target, (NativePlainVector*)*(int*)((nint)source + 4), (NativePlainVector*)*(int*)((nint)source + 8), (NativePlainVector*)*(int*)((nint)target + 4));
                        }
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Same rollback pattern as AssignWithRollback, for a single 16-byte plain record.
    /// </summary>
    internal static unsafe void AssignWithRollbackBuffer(PlainVectorAllocator* allocator, NativePlainVector* target, NativePlainVector* source)
    {
        NativePlainVector* saved = target;
        void* block = (void*)target;
        bool completed = false;
        try
        {
            if (target != null)
            {
                ConstructCopy(target, source);
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                PlacementDelete((void*)saved, block);
            }
        }
    }

    /// <summary>
    /// Same three cases as AssignBuffer, for records whose elements need no destruction.
    /// CopyPlainRange overwrites them, surplus elements are dropped just by moving used-end, and a
    /// block that is too small is freed directly with ReleaseMemory before a new exact-size one is
    /// filled.
    /// </summary>
    internal static unsafe NativePlainVector* AssignSlotBuffer(NativePlainVector* target, NativePlainVector* source)
    {
        if ((nint)target != (nint)source)
        {
            int sourceEnd = *(int*)((nint)source + 8);
            int sourceBegin = *(int*)((nint)source + 4);
            int sourceCount = sourceEnd - sourceBegin >> 4;
            if (sourceCount == 0)
            {
                Clear(target);
            }
            else
            {
                int targetBegin = *(int*)((nint)target + 4);
                int targetCount = *(int*)((nint)target + 8) - targetBegin >> 4;
                if ((uint)sourceCount <= (uint)targetCount)
                {
                    CopyPlainRange((BufferIterator*)sourceBegin, (BufferIterator*)sourceEnd, (BufferIterator*)targetBegin);
                    *(int*)((nint)target + 8) = (*(int*)((nint)source + 8) - *(int*)((nint)source + 4) >> 4) * 16 + *(int*)((nint)target + 4);
                }
                else
                {
                    int capacity;
                    if (targetBegin == 0)
                    {
                        capacity = 0;
                    }
                    else
                    {
                        capacity = *(int*)((nint)target + 12) - targetBegin >> 4;
                    }
                    if ((uint)sourceCount <= (uint)capacity)
                    {
                        int sourceFirst = *(int*)((nint)source + 4);
                        BufferIterator* sourceMiddle = (BufferIterator*)(targetCount * 16 + sourceFirst);
                        CopyPlainRange((BufferIterator*)sourceFirst, sourceMiddle, (BufferIterator*)targetBegin);
                        *(int*)((nint)target + 8) = (int)UninitializedCopy(target, sourceMiddle, (BufferIterator*)*(int*)((nint)source + 8), (BufferIterator*)*(int*)((nint)target + 8));
                    }
                    else
                    {
                        if (targetBegin != 0)
                        {
                            ReleaseMemory((void*)targetBegin);
                        }
                        uint newCount = (uint)(*(int*)((nint)source + 8) - *(int*)((nint)source + 4) >> 4);
                        if (TryAllocate(target, newCount))
                        {
                            *(int*)((nint)target + 8) = (int)UninitializedCopy(target, (BufferIterator*)*(int*)((nint)source + 4), (BufferIterator*)*(int*)((nint)source + 8), (BufferIterator*)*(int*)((nint)target + 4));
                        }
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Frees the record's buffer if it has one and zeroes begin, used-end and capacity-end, leaving
    /// an empty record; the allocator argument is not read.
    /// </summary>
    internal static unsafe void ReleaseSlotStorage(IntVectorAllocator* allocator, NativeIntVector* slot)
    {
        uint buffer = (uint)*(int*)((nint)slot + 4);
        if (buffer != 0u)
        {
            ReleaseMemory((void*)buffer);
        }
        *(int*)((nint)slot + 4) = 0;
        *(int*)((nint)slot + 8) = 0;
        *(int*)((nint)slot + 12) = 0;
    }

    /// <summary>
    /// Same steps as FreeArrayStorage; the cleanup argument is not read.
    /// </summary>
    internal static unsafe void ReleaseCleanupBuffer(SecondTypedArrayAllocator* cleanup, NativeSecondTypedArray* storage)
    {
        uint first = (uint)*(int*)((nint)storage + 4);
        if (first != 0u)
        {
            DestroyListRange((NativeTypedArray*)first, (NativeTypedArray*)*(int*)((nint)storage + 8), (TypedArrayAllocator*)storage, default(NativeArgument));
            ReleaseMemory((void*)*(int*)((nint)storage + 4));
        }
        *(int*)((nint)storage + 4) = 0;
        *(int*)((nint)storage + 8) = 0;
        *(int*)((nint)storage + 12) = 0;
    }

    /// <summary>
    /// Same three cases as AssignBuffer, for records whose elements are lists. List records are
    /// assigned with CopyListRange and the surplus is destroyed with DestroyListRange. Reallocation
    /// goes through TryAllocateArray.
    /// </summary>
    internal static unsafe NativeSecondTypedArray* AssignArrayBuffer(NativeSecondTypedArray* target, NativeSecondTypedArray* source)
    {
        if ((nint)target != (nint)source)
        {
            int sourceEnd = *(int*)((nint)source + 8);
            int sourceBegin = *(int*)((nint)source + 4);
            int sourceCount = sourceEnd - sourceBegin >> 4;
            if (sourceCount == 0)
            {
                Clear(target);
            }
            else
            {
                int targetEnd = *(int*)((nint)target + 8);
                int targetBegin = *(int*)((nint)target + 4);
                int targetCount = targetEnd - targetBegin >> 4;
                if ((uint)sourceCount <= (uint)targetCount)
                {
                    NativeTypedArray* copiedEnd = CopyListRange((NativeTypedArray*)sourceBegin, (NativeTypedArray*)sourceEnd, (NativeTypedArray*)targetBegin);
                    DestroyListRange(copiedEnd, (NativeTypedArray*)*(int*)((nint)target + 8), (TypedArrayAllocator*)target, default(NativeArgument));
                    *(int*)((nint)target + 8) = (*(int*)((nint)source + 8) - *(int*)((nint)source + 4) >> 4) * 16 + *(int*)((nint)target + 4);
                }
                else
                {
                    int capacity;
                    if (targetBegin == 0)
                    {
                        capacity = 0;
                    }
                    else
                    {
                        capacity = *(int*)((nint)target + 12) - targetBegin >> 4;
                    }
                    if ((uint)sourceCount <= (uint)capacity)
                    {
                        int sourceFirst = *(int*)((nint)source + 4);
                        NativeTypedArray* sourceMiddle = (NativeTypedArray*)(targetCount * 16 + sourceFirst);
                        CopyListRange((NativeTypedArray*)sourceFirst, sourceMiddle, (NativeTypedArray*)targetBegin);
                        *(int*)((nint)target + 8) = (int)UninitializedCopy(target, sourceMiddle, (NativeTypedArray*)*(int*)((nint)source + 8), (NativeTypedArray*)*(int*)((nint)target + 8));
                    }
                    else
                    {
                        if (targetBegin != 0)
                        {
                            DestroyListRange((NativeTypedArray*)targetBegin, (NativeTypedArray*)targetEnd, (TypedArrayAllocator*)target, default(NativeArgument));
                            ReleaseMemory((void*)*(int*)((nint)target + 4));
                        }
                        uint newCount = (uint)(*(int*)((nint)source + 8) - *(int*)((nint)source + 4) >> 4);
                        // TryAllocateArray zeroes begin, used-end and capacity-end before
                        // allocating, so the address freed just above does not stay in target.
                        // newCount is nonzero here because an empty source was handled earlier.
                        if (TryAllocateArray(target, newCount))
                        {
                            *(int*)((nint)target + 8) = (int)UninitializedCopy(target, (NativeTypedArray*)*(int*)((nint)source + 4), (NativeTypedArray*)*(int*)((nint)source + 8), (NativeTypedArray*)*(int*)((nint)target + 4));
                        }
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Destroys each list record in [first, last). Its 20-byte slots go through DestroyRange, its
    /// block is freed, and its words are zeroed; the records themselves are not freed.
    /// </summary>
    internal static unsafe void DestroyListRange(NativeTypedArray* first, NativeTypedArray* last, TypedArrayAllocator* allocator, NativeArgument tag)
    {
        if ((nint)first != (nint)last)
        {
            do
            {
                uint begin = (uint)*(int*)((nint)first + 4);
                if (begin != 0u)
                {
                    DestroyRange((StridedSlot*)begin, (StridedSlot*)*(int*)((nint)first + 8), (StridedSlotAllocator*)first, default(NativeArgument));
                    ReleaseMemory((void*)*(int*)((nint)first + 4));
                }
                *(int*)((nint)first + 4) = 0;
                *(int*)((nint)first + 8) = 0;
                *(int*)((nint)first + 12) = 0;
                first = (NativeTypedArray*)((nint)first + 16);
            }
            while ((nint)first != (nint)last);
        }
    }

    /// <summary>
    /// Same back-to-front swap walk as MoveBufferBackward, for int-vector records.
    /// </summary>
    internal static unsafe NativeIntVector* MoveValueBackward(NativeIntVector* first, NativeIntVector* last, NativeIntVector* destination)
    {
        NativeIntVector* source;
        NativeIntVector* target = destination;
        source = last;
        if ((nint)first != (nint)last)
        {
            do
            {
                source = (NativeIntVector*)((nint)source - 16);
                target = (NativeIntVector*)((nint)target - 16);
                SwapSlots(target, source);
            }
            while ((nint)source != (nint)first);
        }
        return target;
    }

    /// <summary>
    /// Same back-to-front swap walk, for records holding handle arrays.
    /// </summary>
    internal static unsafe NativeValueSlot* MoveEntryBackward(NativeValueSlot* first, NativeValueSlot* last, NativeValueSlot* destination)
    {
        NativeValueSlot* source;
        NativeValueSlot* target = destination;
        source = last;
        if ((nint)first != (nint)last)
        {
            do
            {
                source = (NativeValueSlot*)((nint)source - 16);
                target = (NativeValueSlot*)((nint)target - 16);
                SwapSlots(target, source);
            }
            while ((nint)source != (nint)first);
        }
        return target;
    }

    /// <summary>
    /// Same rollback pattern as AssignWithRollback, for an int-vector record.
    /// </summary>
    internal static unsafe void AssignWithRollbackSlots(IntVectorAllocator* allocator, NativeIntVector* target, NativeIntVector* source)
    {
        NativeIntVector* saved = target;
        void* block = (void*)target;
        bool completed = false;
        try
        {
            if (target != null)
            {
                ConstructCopy(target, source);
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                PlacementDelete((void*)saved, block);
            }
        }
    }

    /// <summary>
    /// Same rollback pattern as AssignWithRollback, for a record holding lists.
    /// </summary>
    internal static unsafe void AssignWithRollbackCleanup(SecondTypedArrayAllocator* cleanup, NativeSecondTypedArray* target, NativeSecondTypedArray* source)
    {
        NativeSecondTypedArray* saved = target;
        void* block = (void*)target;
        bool completed = false;
        try
        {
            if (target != null)
            {
                ConstructCopy(target, source);
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                PlacementDelete((void*)saved, block);
            }
        }
    }

    /// <summary>
    /// Same rollback pattern as AssignWithRollback, for a list of 20-byte slots.
    /// </summary>
    internal static unsafe void AssignWithRollbackAllocator(TypedArrayAllocator* allocator, NativeTypedArray* target, NativeTypedArray* source)
    {
        NativeTypedArray* saved = target;
        void* block = (void*)target;
        bool completed = false;
        try
        {
            if (target != null)
            {
                ConstructCopy(target, source);
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                PlacementDelete((void*)saved, block);
            }
        }
    }

    /// <summary>
    /// Same steps as FreeListStorage; the allocator argument is not read.
    /// </summary>
    internal static unsafe void ReleaseAllocatorBuffer(TypedArrayAllocator* allocator, NativeTypedArray* list)
    {
        uint first = (uint)*(int*)((nint)list + 4);
        if (first != 0u)
        {
            DestroyRange((StridedSlot*)first, (StridedSlot*)*(int*)((nint)list + 8), (StridedSlotAllocator*)list, default(NativeArgument));
            ReleaseMemory((void*)*(int*)((nint)list + 4));
        }
        *(int*)((nint)list + 4) = 0;
        *(int*)((nint)list + 8) = 0;
        *(int*)((nint)list + 12) = 0;
    }

    /// <summary>
    /// Same three cases as AssignBuffer, but with 20-byte slots, so counts use division by 20
    /// instead of &gt;&gt; 4. Example: 60 bytes between begin and used-end is 3 slots. Slots are
    /// assigned with CopyStridedBackward, the surplus is destroyed with DestroyRange, and
    /// reallocation goes through TryAllocateList.
    /// </summary>
    internal static unsafe NativeTypedArray* AssignListBuffer(NativeTypedArray* target, NativeTypedArray* source)
    {
        if ((nint)target != (nint)source)
        {
            int sourceEnd = *(int*)((nint)source + 8);
            int sourceBegin = *(int*)((nint)source + 4);
            int sourceCount = (sourceEnd - sourceBegin) / 20;
            if (sourceCount == 0)
            {
                Clear(target);
            }
            else
            {
                int targetEnd = *(int*)((nint)target + 8);
                int targetBegin = *(int*)((nint)target + 4);
                int targetCount = (targetEnd - targetBegin) / 20;
                if ((uint)sourceCount <= (uint)targetCount)
                {
                    // Example: source 2 slots, target 3. Two slots are assigned, the returned
                    // address begin+40 starts the one slot that is destroyed, and used-end becomes
                    // begin + 2*20.
                    StridedSlot* copiedEnd = CopyStridedBackward((StridedSlot*)sourceBegin, (StridedSlot*)sourceEnd, (StridedSlot*)targetBegin);
                    DestroyRange(copiedEnd, (StridedSlot*)*(int*)((nint)target + 8), (StridedSlotAllocator*)target, default(NativeArgument));
                    *(int*)((nint)target + 8) = (*(int*)((nint)source + 8) - *(int*)((nint)source + 4)) / 20 * 20 + *(int*)((nint)target + 4);
                }
                else
                {
                    int capacity;
                    if (targetBegin == 0)
                    {
                        capacity = 0;
                    }
                    else
                    {
                        capacity = (*(int*)((nint)target + 12) - targetBegin) / 20;
                    }
                    if ((uint)sourceCount <= (uint)capacity)
                    {
                        int sourceFirst = *(int*)((nint)source + 4);
                        StridedSlot* sourceMiddle = (StridedSlot*)(targetCount * 20 + sourceFirst);
                        CopyStridedBackward((StridedSlot*)sourceFirst, sourceMiddle, (StridedSlot*)targetBegin);
                        *(int*)((nint)target + 8) = (int)UninitializedCopy(target, sourceMiddle, (StridedSlot*)*(int*)((nint)source + 8), (StridedSlot*)*(int*)((nint)target + 8));
                    }
                    else
                    {
                        if (targetBegin != 0)
                        {
                            DestroyRange((StridedSlot*)targetBegin, (StridedSlot*)targetEnd, (StridedSlotAllocator*)target, default(NativeArgument));
                            ReleaseMemory((void*)*(int*)((nint)target + 4));
                        }
                        uint newCount = (uint)((*(int*)((nint)source + 8) - *(int*)((nint)source + 4)) / 20);
                        if (TryAllocateList(target, newCount))
                        {
                            *(int*)((nint)target + 8) = (int)UninitializedCopy(target, (StridedSlot*)*(int*)((nint)source + 4), (StridedSlot*)*(int*)((nint)source + 8), (StridedSlot*)*(int*)((nint)target + 4));
                        }
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Same rollback pattern as AssignWithRollback, for a record holding handle arrays.
    /// </summary>
    internal static unsafe void AssignWithRollbackEntries(ValueSlotAllocator* allocator, NativeValueSlot* target, NativeValueSlot* source)
    {
        NativeValueSlot* saved = target;
        void* block = (void*)target;
        bool completed = false;
        try
        {
            if (target != null)
            {
                ConstructCopy(target, source);
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                PlacementDelete((void*)saved, block);
            }
        }
    }

    /// <summary>
    /// Walks front to back. For each 20-byte slot it merges the 4-byte handle with MergeObjects and
    /// assigns the 16-byte record with Assign, both from the matching source slot. Returns the
    /// address just past the last written slot.
    /// </summary>
    internal static unsafe StridedSlot* CopyStridedBackward(StridedSlot* first, StridedSlot* last, StridedSlot* destination)
    {
        StridedSlot* target = destination;
        StridedSlot* source = first;
        if ((nint)first != (nint)last)
        {
            // distance is the fixed gap from destination to first, so target + distance + 4 is the
            // record inside the current source slot. Example: first at 500 and destination at 300
            // gives distance 200.
            nint distance = (nint)first - (nint)destination;
            do
            {
                MergeObjects((NativeHandleWrapper*)target, (NativeHandleWrapper*)source);
                Assign((NativeIntVector*)((nint)target + 4), (NativeIntVector*)((nint)target + distance + 4));
                target = (StridedSlot*)((nint)target + 20);
                source = (StridedSlot*)((nint)source + 20);
            }
            while ((nint)source != (nint)last);
        }
        return target;
    }

    /// <summary>
    /// Exchanges the begin, used-end and capacity-end words of two records, so each takes over the
    /// other's block without copying any element. The word at offset 0 stays where it is, and
    /// swapping a record with itself does nothing.
    /// </summary>
    internal static unsafe void SwapBufferNodes(NativeElementArray* left, NativeElementArray* right)
    {
        if ((nint)left != (nint)right)
        {
            int* rightFirst = (int*)((nint)right + 4);
            int* leftFirst = (int*)((nint)left + 4);
            if ((nint)leftFirst != (nint)rightFirst)
            {
                int first = *leftFirst;
                *leftFirst = *rightFirst;
                *rightFirst = first;
            }
            int* rightLast = (int*)((nint)right + 8);
            int* leftLast = (int*)((nint)left + 8);
            if ((nint)leftLast != (nint)rightLast)
            {
                int last = *leftLast;
                *leftLast = *rightLast;
                *rightLast = last;
            }
            int* rightEnd = (int*)((nint)right + 12);
            int* leftEnd = (int*)((nint)left + 12);
            if ((nint)leftEnd != (nint)rightEnd)
            {
                int end = *leftEnd;
                *leftEnd = *rightEnd;
                *rightEnd = end;
            }
        }
    }
}
