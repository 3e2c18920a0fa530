/*
 * Tests part006's native container helpers by building and reading their vector records directly.
 * Small helpers count and index elements by byte distance, and fill records whose elements are
 * themselves records. The tests check assignment of int, string and nested arrays, and buffer
 * copies that reallocate, shrink, grow or self-assign. They also cover reference-counted wrappers
 * in 20-byte list slots, allocation limits, overlapping moves, GCHandle slot copy rules and error
 * entries reaching a reporter.
 */
extern alias part006;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Agilent.CTD.Calibration;
using Xunit;
using M = part006::Module1;
using ErrorReporterSlot = part006::ErrorReporterSlot;
using HandleSlot = part006::HandleSlot;
using IntArrayStorage = part006::IntArrayStorage;
using NativePlainVector = part006::NativePlainVector;
using NativeElementArray = part006::NativeElementArray;
using NativeHandleEntry = part006::NativeHandleEntry;
using NativeIntVector = part006::NativeIntVector;
using NativeTypedArray = part006::NativeTypedArray;
using PairStorage = part006::PairStorage;
using PairedHandleSlot = part006::PairedHandleSlot;
using StringArrayStorage = part006::StringArrayStorage;
using TextHolder = part006::TextHolder;

// Vector records as the native host lays them out: 16 bytes, begin at +4, end at +8, capacity
// end at +12, each a 4-byte address.
public unsafe class CalibrationContainersTests
{
    /// <summary>
    /// The first int is left as allocated; only begin, end and capacity are zeroed, which makes an
    /// empty vector.
    /// </summary>
    private static int* NewRecord()
    {
        int* record = (int*)M.AllocateBlock(16);
        record[1] = record[2] = record[3] = 0;
        return record;
    }

    /// <summary>
    /// Byte distance over element size: begin 1000 and end 1048 with size 16 give 3.
    /// </summary>
    private static int Count(int* record, int size)
    {
        return (record[2] - record[1]) / size;
    }

    /// <summary>
    /// Address of the element at index: begin + index × size, read as an int pointer.
    /// </summary>
    private static int* At(int* record, int index, int size)
    {
        return (int*)(record[1] + index * size);
    }

    private static int[] Ints(int* record)
    {
        return Enumerable.Range(0, Count(record, 4)).Select(i => *At(record, i, 4)).ToArray();
    }

    // A vector of 16-byte values, each value's first int given.
    private static void FillValues(int* record, params int[] values)
    {
        // Reserves room for one 16-byte element per value, then writes each value as an element's
        // first int at end and moves end on by 16. The record must be empty so that end starts at
        // the block.
        M.TryAllocate((NativePlainVector*)record, (uint)values.Length);
        foreach (int value in values)
        {
            *(int*)record[2] = value;
            record[2] += 16;
        }
    }

    private static int[] Values(int* record)
    {
        return Enumerable.Range(0, Count(record, 16)).Select(i => *At(record, i, 16)).ToArray();
    }

    // A vector of such vectors, with room for capacity of them.
    private static int* NewBuffer(int capacity, params int[][] lists)
    {
        int* buffer = NewRecord();
        // The buffer's elements are themselves 16-byte vector records. Each list is filled in
        // place at end before end moves on, so lists must not outnumber capacity.
        M.TryAllocate((NativeElementArray*)buffer, (uint)capacity);
        foreach (int[] list in lists)
        {
            FillValues((int*)buffer[2], list);
            buffer[2] += 16;
        }
        return buffer;
    }

    private static int[][] Lists(int* buffer)
    {
        // Reads each inner record back as its list of first ints: [[7], [8, 9]] for the source
        // below.
        return Enumerable.Range(0, Count(buffer, 16)).Select(i => Values(At(buffer, i, 16))).ToArray();
    }

    private static void FreeBuffer(int* buffer)
    {
        // Hands the buffer's elements and block to ReleaseEntryBuffer, then frees the 16-byte
        // record itself.
        M.ReleaseEntryBuffer(null, (NativeElementArray*)buffer);
        M.ReleaseMemory(buffer);
    }

    [Fact]
    public void AssignIntArraysAppendsAnIntVectorPerArray()
    {
        int* storage = NewRecord();
        M.AssignIntArrays(new[] { new[] { 1, 2, 3 }, new[] { 4, 5 } }, (IntArrayStorage*)storage);
        int firstBlock = storage[1];
        // The second call appends to the first: null and empty arrays both become empty vectors,
        // which gives five vectors in all and a new block.
        M.AssignIntArrays(new[] { new[] { 6 }, null, new int[0] }, (IntArrayStorage*)storage);

        Assert.NotEqual(firstBlock, storage[1]);
        int[][] expected = { new[] { 1, 2, 3 }, new[] { 4, 5 }, new[] { 6 }, new int[0], new int[0] };
        Assert.Equal(expected, Enumerable.Range(0, Count(storage, 16)).Select(i => Ints(At(storage, i, 16))));
        // Destroys each int vector in the range before freeing the block that held them and then
        // the record.
        M.ClearValueRange((NativeIntVector*)storage[1], (NativeIntVector*)storage[2], null);
        M.ReleaseMemory((void*)storage[1]);
        M.ReleaseMemory(storage);
    }

    [Fact]
    public void AssignStringArraysSizesAVectorOfEmptyStringsPerArray()
    {
        int* storage = NewRecord();
        M.AssignStringArrays(new[] { new[] { "a", "b", "c" }, new string[0] }, (StringArrayStorage*)storage);

        Assert.Equal(2, Count(storage, 16));
        int* strings = At(storage, 0, 16);
        // Each string element takes 28 bytes; three strings span 84 bytes in the first inner
        // vector.
        Assert.Equal(3, Count(strings, 28));
        Assert.Equal(0, Count(At(storage, 1, 16), 28));
        for (int i = 0; i < 3; i++)
        {
            int* text = At(strings, i, 28);
            Assert.Equal(new[] { 0, 15 }, new[] { text[5], text[6] });
            // The holder starts 12 bytes before the element, and its text reads back empty, so
            // only the sizes of the strings are carried over.
            Assert.Equal("", Marshal.PtrToStringAnsi((IntPtr)M.GetHolderText((TextHolder*)((byte*)text - 12))));
        }
        // Unlike AssignIntArrays, a null inner array is not taken as empty and throws.
        Assert.Throws<NullReferenceException>(() => M.AssignStringArrays(new string[][] { null }, (StringArrayStorage*)storage));
    }

    [Fact]
    public void AssignNestedPairsSizesAVectorOfVectorsPerArray()
    {
        int* storage = NewRecord();
        // The inner vectors get one entry per pair array, two here. Each entry stays an empty,
        // zeroed vector, because the pairs themselves are not copied.
        var source = new[] { new[] { new KeyValuePair<string, int[]>[1], new KeyValuePair<string, int[]>[2] }, new KeyValuePair<string, int[]>[0][] };
        M.AssignNestedPairs(source, (PairStorage*)storage);

        Assert.Equal(2, Count(storage, 16));
        int* inner = At(storage, 0, 16);
        Assert.Equal(2, Count(inner, 16));
        Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, new[] { At(inner, 0, 16)[1], At(inner, 0, 16)[2], At(inner, 0, 16)[3], At(inner, 1, 16)[1], At(inner, 1, 16)[2], At(inner, 1, 16)[3] });
        Assert.Equal(0, Count(At(storage, 1, 16), 16));
    }

    [Fact]
    public void AssignBufferCopiesVectorsOfVectors()
    {
        int* source = NewBuffer(2, new[] { 7 }, new[] { 8, 9 });

        // Reallocating: an empty target gets its own block and its own copies.
        int* target = NewBuffer(0);
        M.AssignBuffer((NativeElementArray*)target, (NativeElementArray*)source);
        Assert.Equal(new[] { new[] { 7 }, new[] { 8, 9 } }, Lists(target));
        // The copy is deep: the target's second inner vector has its own block, not the source's.
        Assert.NotEqual(At(source, 1, 16)[1], At(target, 1, 16)[1]);
        FreeBuffer(target);

        // Shrinking: the surplus record is destroyed and the block kept.
        target = NewBuffer(3, new[] { 1, 2 }, new[] { 3 }, new[] { 4 });
        int block = target[1];
        M.AssignBuffer((NativeElementArray*)target, (NativeElementArray*)source);
        Assert.Equal(new[] { new[] { 7 }, new[] { 8, 9 } }, Lists(target));
        Assert.Equal(block, target[1]);
        // The record past the new end is zeroed once destroyed.
        Assert.Equal(new[] { 0, 0, 0 }, new[] { At(target, 2, 16)[1], At(target, 2, 16)[2], At(target, 2, 16)[3] });
        FreeBuffer(target);

        // Growing within capacity: the records past the old end are built in place.
        target = NewBuffer(5, new[] { 1 });
        block = target[1];
        M.AssignBuffer((NativeElementArray*)target, (NativeElementArray*)source);
        Assert.Equal(new[] { new[] { 7 }, new[] { 8, 9 } }, Lists(target));
        Assert.Equal(block, target[1]);

        // Self-assignment changes nothing; an empty source empties the target and keeps its block.
        Assert.True(M.AssignBuffer((NativeElementArray*)target, (NativeElementArray*)target) == (NativeElementArray*)target);
        Assert.Equal(2, Count(target, 16));
        int* empty = NewBuffer(0);
        M.AssignBuffer((NativeElementArray*)target, (NativeElementArray*)empty);
        // Begin and end both equal the kept block, so the target is empty but keeps its storage.
        Assert.Equal(new[] { block, block }, new[] { target[1], target[2] });
        FreeBuffer(target);
        FreeBuffer(empty);
        FreeBuffer(source);
    }

    [Fact]
    public void AssignListBufferCountsEachSharedWrapper()
    {
        // A wrapper's shared record: its first 4 bytes count the wrappers holding it.
        int* shared = (int*)M.AllocateBlock(4);
        *shared = 1;
        int* source = NewRecord();
        // List slots are 20 bytes: the wrapper's shared record at +0 and an int vector record at
        // +4. Each filled slot adds one holder, taking the count from 1 to 3.
        Assert.True(M.TryAllocateList((NativeTypedArray*)source, 2));
        for (int i = 0; i < 2; i++)
        {
            int* slot = (int*)source[2];
            slot[0] = (int)shared;
            slot[1] = slot[2] = slot[3] = slot[4] = 0;
            M.AppendAll(new[] { i, i + 1 }, (NativeIntVector*)(slot + 1));
            *shared += 1;
            source[2] += 20;
        }

        int* target = NewRecord();
        M.AssignListBuffer((NativeTypedArray*)target, (NativeTypedArray*)source);
        // The copy adds one holder per copied slot, 3 + 2 = 5, and copies the wrapper pointer
        // itself.
        Assert.Equal(5, *shared);
        Assert.Equal(new[] { 1, 2 }, Ints(At(target, 1, 20) + 1));
        Assert.Equal((int)shared, *At(target, 1, 20));

        // Shrinking to one slot releases the surplus slot's wrapper.
        source[2] -= 20;
        M.AssignListBuffer((NativeTypedArray*)target, (NativeTypedArray*)source);
        Assert.Equal(1, Count(target, 20));
        // Shrinking to one slot releases one holder: 5 − 1 = 4.
        Assert.Equal(4, *shared);

        M.ClearListStorage((NativeTypedArray*)target);
        source[2] += 20;
        M.FreeListStorage((NativeTypedArray*)source);
        // Clearing the target releases its one holder and freeing the source its two, which leaves
        // 4 − 3 = 1.
        Assert.Equal(1, *shared);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { target[1], target[2], target[3] });
        M.ReleaseMemory(shared);
    }

    [Fact]
    public void TryAllocateRejectsCountsBeforeAllocating()
    {
        int* record = NewRecord();
        record[1] = record[2] = record[3] = 1;
        Assert.False(M.TryAllocateArray((part006::NativeSecondTypedArray*)record, 0));
        // A zero count answers false and resets begin, end and capacity to zero.
        Assert.Equal(new[] { 0, 0, 0 }, new[] { record[1], record[2], record[3] });

        record[1] = 1;
        Assert.Throws<ArgumentOutOfRangeException>(() => M.TryAllocateArray((part006::NativeSecondTypedArray*)record, 268435456u));
        // 214748365 slots of 20 bytes come to 4294967300 bytes, past the 32-bit range, so the call
        // throws before allocating and leaves the record zeroed.
        Assert.Throws<ArgumentOutOfRangeException>(() => M.TryAllocateList((NativeTypedArray*)record, 214748365u));
        Assert.Equal(new[] { 0, 0, 0 }, new[] { record[1], record[2], record[3] });

        Assert.True(M.TryAllocateList((NativeTypedArray*)record, 3));
        // Three 20-byte slots give a 60-byte capacity with end still at begin.
        Assert.Equal(new[] { record[1], 60 }, new[] { record[2], record[3] - record[1] });
        M.FreeListStorage((NativeTypedArray*)record);
    }

    [Fact]
    public void MoveSlotRangeBackwardShiftsRecordsUpByOne()
    {
        int* buffer = NewBuffer(4, new[] { 1 }, new[] { 2 }, new[] { 3 }, new int[0]);
        var first = (NativePlainVector*)buffer[1];
        // Moves the records between the first and the one at +48 so that they end at +64, and
        // returns the new first at +16. The record that stood at +48, the empty vector, ends up in
        // slot 0.
        var moved = M.MoveSlotRangeBackward(first, (NativePlainVector*)(buffer[1] + 48), (NativePlainVector*)(buffer[1] + 64));

        Assert.True(moved == (NativePlainVector*)(buffer[1] + 16));
        Assert.Equal(new[] { new int[0], new[] { 1 }, new[] { 2 }, new[] { 3 } }, Lists(buffer));
        FreeBuffer(buffer);
    }

    public class Copyable
    {
        /// <summary>
        /// AssignHandle uses the copy constructor when a type has one, so the copy equals the
        /// source by Value without being the same object.
        /// </summary>
        public readonly int Value;

        public Copyable(int value)
        {
            Value = value;
        }

        public Copyable(Copyable other)
        {
            Value = other.Value;
        }

        public override bool Equals(object obj) => obj is Copyable c && c.Value == Value;

        public override int GetHashCode() => Value;
    }

    public class Cloneable : ICloneable
    {
        public object Clone() => new Cloneable();
    }

    /// <summary>
    /// A normal GCHandle whose value fits the four-byte slots these helpers fill; Target reads it
    /// back.
    /// </summary>
    private static int Handle(object target)
    {
        return (int)(IntPtr)GCHandle.Alloc(target);
    }

    private static object Target(int handle)
    {
        return ((GCHandle)(IntPtr)handle).Target;
    }

    [Fact]
    public void HandleSlotsCopyTheirTargets()
    {
        int source = Handle(new Copyable(5));
        int copy = 0;
        M.AllocHandle((HandleSlot*)&copy);
        // A freshly allocated slot holds a handle whose target is null.
        Assert.True(M.HandleTargetIsNull((HandleSlot*)&copy));

        M.AssignHandle((HandleSlot*)&copy, (HandleSlot*)&source);
        Assert.NotSame(Target(source), Target(copy));
        Assert.True(M.HandleTargetsEqual((HandleSlot*)&copy, (HandleSlot*)&source));

        // No copy constructor: Clone; neither: both slots share the instance.
        int cloneable = Handle(new Cloneable());
        M.AssignHandle((HandleSlot*)&copy, (HandleSlot*)&cloneable);
        Assert.IsType<Cloneable>(Target(copy));
        Assert.NotSame(Target(cloneable), Target(copy));
        int plain = Handle(new object());
        M.AssignHandle((HandleSlot*)&copy, (HandleSlot*)&plain);
        Assert.Same(Target(plain), Target(copy));

        // Pairs copy and free only their handle at +4.
        int* left = stackalloc int[2] { 11, Handle(null) };
        int* right = stackalloc int[2] { 22, source };
        // Only the handle at +4 is copied, and it gets its own Copyable; the int at +0 keeps 11.
        M.AssignPairedHandleSlot((PairedHandleSlot*)left, (PairedHandleSlot*)right);
        Assert.Equal(11, left[0]);
        Assert.Equal(5, ((Copyable)Target(left[1])).Value);
        M.FreePairedHandle((PairedHandleSlot*)left);
        // Freeing the pair zeroes its handle and leaves the int untouched.
        Assert.Equal(new[] { 11, 0 }, new[] { left[0], left[1] });

        foreach (int* slot in new[] { &copy, &source, &cloneable, &plain })
        {
            // Each slot is zeroed once its handle is freed.
            M.FreeHandleSlot((HandleSlot*)slot);
            Assert.Equal(0, *slot);
        }
    }

    [Fact]
    public void ErrorEntriesReachTheReporterAndAreFreed()
    {
        int* reporter = (int*)M.AllocateBlock(4);
        // The four-byte slot gets a handle to a new ReportError, which the error entries are
        // reported to.
        M.AllocReportError((ErrorReporterSlot*)reporter);
        var condition = new ErrorCondition("open", ErrorEnumeration.Error, "test");
        int* entries = (int*)M.AllocateBlock(24);
        // Three eight-byte entries, each an int then a handle: the condition, a Copyable of 3, and
        // null.
        int[] values = { 1, Handle(condition), 2, Handle(new Copyable(3)), 0, Handle(null) };
        Marshal.Copy(values, 0, (IntPtr)entries, 6);

        M.ReportErrorCondition((ErrorReporterSlot*)reporter, (NativeHandleEntry*)entries);
        Assert.Same(condition, ((ReportError)Target(*reporter)).GetErrorList().Single());
        // An entry whose target is not an ErrorCondition throws InvalidCastException instead of
        // being added.
        Assert.Throws<InvalidCastException>(() => M.ReportErrorCondition((ErrorReporterSlot*)reporter, (NativeHandleEntry*)(entries + 2)));

        // Entries 0 and 1 copied from the back over entries 1 and 2.
        M.CopyBackward((NativeHandleEntry*)entries, (NativeHandleEntry*)(entries + 4), (NativeHandleEntry*)(entries + 6));
        Assert.Equal(new[] { 1, 1, 2 }, new[] { entries[0], entries[2], entries[4] });
        Assert.Same(condition, Target(entries[3]));
        Assert.Equal(3, ((Copyable)Target(entries[5])).Value);

        // Frees the handle of each entry in the range and zeroes it; the ints are left as they
        // were.
        M.FreeHandleRange((NativeHandleEntry*)entries, (NativeHandleEntry*)(entries + 6), null, default);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { entries[1], entries[3], entries[5] });
        M.FreeErrorReporter((ErrorReporterSlot*)reporter);
        Assert.Equal(0, *reporter);
    }
}
