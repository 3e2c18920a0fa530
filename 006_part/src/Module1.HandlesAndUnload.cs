/*
 * Connects native memory layouts to managed objects, which are held through GCHandles stored as
 * 32-bit ints (at offset 0 in most slots, offset 4 in handle entries and paired slots) and turned
 * back into handles to reach their targets. Segment and line slots pass every query to
 * ManagedSegment or ManagedLine, and their copy and assign methods clone the target after a
 * self-assignment check. Vector and tree helpers walk raw memory at fixed offsets, releasing each
 * element before freeing the block and zeroing the words at offsets 4, 8 and 12. The remaining
 * methods track module load and unload state; OnUnloadEvent runs the uninitializers once per armed
 * teardown and finalizes the domain when the active count reaches zero.
 */
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using Agilent.CTD.Calibration;
using Microsoft.VisualC;

internal partial class Module1
{
    /// <summary>
    /// Exchanges the three 4-byte words at offsets 4, 8 and 12 between two structures; the word at
    /// offset 0 stays with its owner. Swapping a structure with itself returns at once.
    /// </summary>
    internal static unsafe void SwapSlots(NativePlainVector* @this, NativePlainVector* obj)
    {
        if (@this != obj)
        {
            // The offset takes the values 4, 8 and 12, so the loop runs exactly three times per
            // swap.
            for (int offset = 4; offset <= 12; offset += 4)
            {
                int* left = (int*)((nint)@this + offset);
                int* right = (int*)((nint)obj + offset);
                if (left != right)
                {
                    int temp = *left;
                    *left = *right;
                    *right = temp;
                }
            }
        }
    }

    /// <summary>
    /// Same three-field swap as the SwapSlots above.
    /// </summary>
    internal static unsafe void SwapSlots(NativeSecondTypedArray* @this, NativeSecondTypedArray* obj)
    {
        if (@this != obj)
        {
            for (int offset = 4; offset <= 12; offset += 4)
            {
                int* left = (int*)((nint)@this + offset);
                int* right = (int*)((nint)obj + offset);
                if (left != right)
                {
                    int temp = *left;
                    *left = *right;
                    *right = temp;
                }
            }
        }
    }

    /// <summary>
    /// Same three-field swap as the SwapSlots above.
    /// </summary>
    internal static unsafe void SwapSlots(NativeTypedArray* @this, NativeTypedArray* obj)
    {
        if (@this != obj)
        {
            for (int offset = 4; offset <= 12; offset += 4)
            {
                int* left = (int*)((nint)@this + offset);
                int* right = (int*)((nint)obj + offset);
                if (left != right)
                {
                    int temp = *left;
                    *left = *right;
                    *right = temp;
                }
            }
        }
    }

    /// <summary>
    /// Same three-field swap as the SwapSlots above.
    /// </summary>
    internal static unsafe void SwapSlots(NativeValueSlot* @this, NativeValueSlot* obj)
    {
        if (@this != obj)
        {
            for (int offset = 4; offset <= 12; offset += 4)
            {
                int* left = (int*)((nint)@this + offset);
                int* right = (int*)((nint)obj + offset);
                if (left != right)
                {
                    int temp = *left;
                    *left = *right;
                    *right = temp;
                }
            }
        }
    }

    /// <summary>
    /// Same three-field swap as the SwapSlots above.
    /// </summary>
    internal static unsafe void SwapSlots(NativeIntVector* @this, NativeIntVector* obj)
    {
        if (@this != obj)
        {
            for (int offset = 4; offset <= 12; offset += 4)
            {
                int* left = (int*)((nint)@this + offset);
                int* right = (int*)((nint)obj + offset);
                if (left != right)
                {
                    int temp = *left;
                    *left = *right;
                    *right = temp;
                }
            }
        }
    }

    /// <summary>
    /// Empties a vector laid out as begin at offset 4, end at offset 8 and a third word at offset
    /// 12. The elements from begin to end are destroyed first, and only then is the block freed, so
    /// element cleanup still sees valid memory.
    /// </summary>
    internal static unsafe void ClearVector(NativeVector* @this)
    {
        uint num = (uint)(*(int*)((nint)@this + 4));
        if (num != 0)
        {
            DestroyVectorRange(@this, num, *(int*)((nint)@this + 8));
            // Frees the block starting at begin. The three words are zeroed below even when begin
            // was already 0, so a second call finds begin 0 and does no work.
            ReleaseMemory((void*)(*(int*)((nint)@this + 4)));
        }
        *(int*)((nint)@this + 4) = 0;
        *(int*)((nint)@this + 8) = 0;
        *(int*)((nint)@this + 12) = 0;
    }

    /// <summary>
    /// The holder is passed straight to DestroyTreeStorage, so its first bytes must have the
    /// NativeTreeStorage layout.
    /// </summary>
    internal static unsafe void DestroyTreeHolder(NativeTreeHolder* @this)
    {
        DestroyTreeStorage((NativeTreeStorage*)@this);
    }

    /// <summary>
    /// Only the value slot at offset 4 is destroyed; the holder's own memory is not freed here.
    /// </summary>
    internal static unsafe void DestroyTreeEntryHolder(NativeTreeEntryHolder* @this)
    {
        DestroyValueSlot((NativeValueSlot*)((nint)@this + 4));
    }

    /// <summary>
    /// Returns the address of the byte at offset 33. DestroyTree stops its walk at a node where
    /// this byte is nonzero.
    /// </summary>
    internal static unsafe sbyte* GetByteAt33(NativeTree.Node* @this)
    {
        return (sbyte*)((nint)@this + 33);
    }

    /// <summary>
    /// The pointer at offset 0 is the link that DestroyTree follows to its next node after handling
    /// the current one.
    /// </summary>
    internal static unsafe NativeTree.Node** GetFirstSlot(NativeTree.Node* @this)
    {
        return (NativeTree.Node**)@this;
    }

    internal static unsafe NativeTree.Node** GetSlotRef4(NativeTree.Node* @this)
    {
        return (NativeTree.Node**)((nint)@this + 4);
    }

    /// <summary>
    /// The pointer at offset 8 is the link that DestroyTree descends into recursively.
    /// </summary>
    internal static unsafe NativeTree.Node** GetSlotRef8(NativeTree.Node* @this)
    {
        return (NativeTree.Node**)((nint)@this + 8);
    }

    /// <summary>
    /// Frees pnode as one block whatever uchUndefNodes says.
    /// </summary>
    internal static unsafe void ReleaseBlock(NativeNodeAllocator* @this, NativeTree.Node* pnode, uint uchUndefNodes)
    {
        ReleaseMemory((void*)pnode);
    }

    /// <summary>
    /// Reads the pointer stored at offset 4 of the storage and returns the address 4 bytes past it;
    /// for example, a stored 0x1000 gives 0x1004.
    /// </summary>
    internal static unsafe NativeTree.Node** GetBlockEntries(NativeTreeStorage* @this)
    {
        return (NativeTree.Node**)(*(int*)((nint)@this + 4) + 4);
    }

    /// <summary>
    /// Returns the address of the byte at offset 32, next to the stop byte at offset 33 that
    /// GetByteAt33 exposes.
    /// </summary>
    internal static unsafe sbyte* GetByteAt32(NativeTree.Node* @this)
    {
        return (sbyte*)((nint)@this + 32);
    }

    /// <summary>
    /// Frees a whole subtree by recursing into the link at offset 8 and looping along the link at
    /// offset 0, so recursion depth grows only with the offset-8 chain. A node whose byte at offset
    /// 33 is nonzero ends the walk and is never freed here.
    /// </summary>
    internal static unsafe void DestroyTree(NativeTreeStorage* @this, NativeTree.Node* pnode)
    {
        if (*(sbyte*)((nint)pnode + 33) == 0)
        {
            NativeTree.Node* ptr = pnode;
            do
            {
                DestroyTree(@this, (NativeTree.Node*)*(int*)((nint)ptr + 8));
                // The next node is read before the current one is freed; reading it after
                // ReleaseMemory would touch freed memory.
                ptr = (NativeTree.Node*)*(int*)ptr;
                NativeTreeEntry* ptr2 = (NativeTreeEntry*)((nint)pnode + 12);
                // The value slot sits 16 bytes into the node (entry at 12, slot 4 further in),
                // with begin at slot offset 4, end at 8 and a third word at 12.
                NativeValueSlot* ptr3 = (NativeValueSlot*)((nint)ptr2 + 4);
                uint num = (uint)(*(int*)((nint)ptr3 + 4));
                if (num != 0)
                {
                    NativeHandleWrapper* result = (NativeHandleWrapper*)(*(int*)((nint)ptr3 + 8));
                    NativeHandleWrapper* ptr4 = (NativeHandleWrapper*)num;
                    if (ptr4 != result)
                    {
                        // Elements are 4 bytes wide; for example, begin 0x2000 and end 0x200C
                        // release three objects before the slot's block is freed.
                        do
                        {
                            ReleaseObject(ptr4);
                            ptr4 = (NativeHandleWrapper*)((nint)ptr4 + 4);
                        }
                        while (ptr4 != result);
                    }
                    ReleaseMemory((void*)(*(int*)((nint)ptr3 + 4)));
                }
                *(int*)((nint)ptr3 + 4) = 0;
                *(int*)((nint)ptr3 + 8) = 0;
                *(int*)((nint)ptr3 + 12) = 0;
                ReleaseMemory((void*)pnode);
                pnode = ptr;
            }
            while (*(sbyte*)((nint)ptr + 33) == 0);
        }
    }

    /// <summary>
    /// Destroys only the value slot 16 bytes into the node; the node's memory itself stays
    /// allocated.
    /// </summary>
    internal static unsafe void ReleaseTreeNode(NativeNodeAllocator* @this, NativeTree.Node* pnode)
    {
        NativeTreeEntry* ptr = (NativeTreeEntry*)((nint)pnode + 12);
        DestroyValueSlot((NativeValueSlot*)((nint)ptr + 4));
    }

    /// <summary>
    /// Turns the int at offset 0 back into a GCHandle and returns its current target, which may be
    /// null.
    /// </summary>
    internal static unsafe object GetHandleTarget(HandleSlot* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return gCHandle.Target;
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target and stores its value as an int at offset 0.
    /// Every reader in this file rebuilds the handle with new IntPtr from that int.
    /// </summary>
    internal static unsafe HandleSlot* AllocHandle(HandleSlot* @this)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(int*)@this = (int)handle.ToPointer();
        return @this;
    }

    /// <summary>
    /// Copies obj's target into this slot's handle in three ways, tried in order. First it looks
    /// for a public constructor taking the target's own type and invokes it; any exception from
    /// that attempt is swallowed. If no such constructor exists or it fails, it tries
    /// ICloneable.Clone. If the target is not ICloneable, both handles end up sharing the same
    /// object.
    /// </summary>
    internal static unsafe void CopyHandleValue(HandleSlot* @this, HandleSlot* obj)
    {
        try
        {
            System.Type type = GetHandleTarget(obj).GetType();
            System.Type[] types = new System.Type[1] { type };
            // Finds only a constructor with exactly one parameter of the target's runtime type;
            // for a target of type T this means T(T).
            System.Reflection.ConstructorInfo constructor = type.GetConstructor(types);
            if (constructor != null)
            {
                object[] parameters = new object[1] { GetHandleTarget(obj) };
                SetHandleRefTarget((NativeHandleRef*)@this, constructor.Invoke(parameters));
                return;
            }
        }
        catch (System.Exception)
        {
        }
        try
        {
            System.ICloneable cloneable = (System.ICloneable)GetHandleTarget(obj);
            SetHandleRefTarget((NativeHandleRef*)@this, cloneable.Clone());
        }
        catch (System.InvalidCastException)
        {
            // Reached only when the target does not implement ICloneable; this slot is then
            // pointed at the very same object, so later changes through one handle show through
            // the other.
            AssignHandleRef((NativeHandleRef*)@this, (NativeHandleRef*)obj);
        }
    }

    /// <summary>
    /// The identity check skips cloning when a slot is assigned to itself, which would otherwise
    /// replace the target with a copy of itself.
    /// </summary>
    internal static unsafe HandleSlot* AssignHandle(HandleSlot* @this, HandleSlot* obj)
    {
        if (obj == @this)
        {
            return @this;
        }
        CopyHandleValue(@this, obj);
        return @this;
    }

    /// <summary>
    /// Calls Equals on this slot's target with obj's target as the argument, so it is the runtime
    /// type of this slot's target that decides equality.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HandleTargetsEqual(HandleSlot* @this, HandleSlot* obj)
    {
        nint target = new System.IntPtr(*(int*)obj);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        object target2 = gCHandle.Target;
        System.IntPtr target3 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target3;
        return gCHandle2.Target.Equals(target2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HandleTargetIsNull(HandleSlot* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;

        return gCHandle.Target == null;
    }

    /// <summary>
    /// Copies only the handle held at offset 4 of each paired slot; the word at offset 0 is not
    /// touched. A source that lands on the same address as the destination is skipped.
    /// </summary>
    internal static unsafe PairedHandleSlot* AssignPairedHandleSlot(PairedHandleSlot* @this, PairedHandleSlot* obj)
    {
        if (obj == @this)
        {
            return @this;
        }
        PairedHandleSlot* source;
        if (obj == null)
        {
            source = null;
        }
        else
        {
            // The source is moved to offset 4 so that it lines up with the destination handle
            // computed just below.
            source = (PairedHandleSlot*)((nint)obj + 4);
        }
        HandleSlot* ptr = (HandleSlot*)((nint)@this + 4);
        if ((nint)source != (nint)ptr)
        {
            CopyHandleValue(ptr, (HandleSlot*)source);
        }
        return @this;
    }

    /// <summary>
    /// Same as AssignPairedHandleSlot: only the handle at offset 4 is copied.
    /// </summary>
    internal static unsafe SecondPairedHandleSlot* AssignSecondPairedHandleSlot(SecondPairedHandleSlot* @this, SecondPairedHandleSlot* obj)
    {
        if (obj == @this)
        {
            return @this;
        }
        SecondPairedHandleSlot* source;
        if (obj == null)
        {
            source = null;
        }
        else
        {
            source = (SecondPairedHandleSlot*)((nint)obj + 4);
        }
        HandleSlot* ptr = (HandleSlot*)((nint)@this + 4);
        if ((nint)source != (nint)ptr)
        {
            CopyHandleValue(ptr, (HandleSlot*)source);
        }
        return @this;
    }

    /// <summary>
    /// Sets this handle's target to obj's target object itself, without copying, so both handles
    /// share one instance afterwards.
    /// </summary>
    internal static unsafe NativeHandleRef* AssignHandleRef(NativeHandleRef* @this, NativeHandleRef* obj)
    {
        System.IntPtr target = new System.IntPtr(*(int*)obj);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        object target2 = gCHandle.Target;
        System.IntPtr target3 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target3;
        gCHandle2.Target = target2;
        return @this;
    }

    /// <summary>
    /// Goes through AssignHandle, so the reporter target is copied with the constructor, Clone or
    /// shared-reference rules of CopyHandleValue.
    /// </summary>
    internal static unsafe ErrorReporterSlot* AssignErrorReporterSlot(ErrorReporterSlot* @this, ErrorReporterSlot* obj)
    {
        if (obj == @this)
        {
            return @this;
        }
        AssignHandle((HandleSlot*)@this, (HandleSlot*)obj);
        return @this;
    }

    /// <summary>
    /// Wraps a fresh ReportError in a new GCHandle and stores its value at offset 0.
    /// </summary>
    internal static unsafe ErrorReporterSlot* AllocReportError(ErrorReporterSlot* @this)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(new ReportError());
        *(int*)@this = (int)handle.ToPointer();
        return @this;
    }

    /// <summary>
    /// Reads the handle at offset 4 of the entry, casts its target to ErrorCondition, and passes it
    /// through the a() call chain on this slot's ReportError. A target of another type makes the
    /// cast throw.
    /// </summary>
    internal static unsafe void ReportErrorCondition(ErrorReporterSlot* @this, NativeHandleEntry* index)
    {
        System.IntPtr target = new System.IntPtr(*(int*)((nint)index + 4));
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ErrorCondition target2 = (ErrorCondition)gCHandle.Target;
        System.IntPtr target3 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target3;
        ((ReportError)gCHandle2.Target).a().a(target2);
    }

    /// <summary>
    /// Entries are 8 bytes, with a GCHandle at offset 4 of each. Every handle from begin to end is
    /// freed before the block is released; for example, begin 0x3000 and end 0x3018 free three
    /// handles. The three header words are then zeroed in all cases.
    /// </summary>
    internal static unsafe void ClearHandleVector(NativeHandleVector* @this)
    {
        uint num = (uint)(*(int*)((nint)@this + 4));
        if (num != 0)
        {
            NativeArgument arg = default;
            FreeHandleRange((NativeHandleEntry*)num, (NativeHandleEntry*)(*(int*)((nint)@this + 8)), (HandleEntryAllocator*)@this, arg);
            ReleaseMemory((void*)(*(int*)((nint)@this + 4)));
        }
        *(int*)((nint)@this + 4) = 0;
        *(int*)((nint)@this + 8) = 0;
        *(int*)((nint)@this + 12) = 0;
    }

    /// <summary>
    /// Frees the handles in the range but leaves the vector's block and its begin, end and third
    /// word unchanged, so the caller must adjust those afterwards.
    /// </summary>
    internal static unsafe void DestroyRange(NativeHandleVector* @this, NativeHandleEntry* first, NativeHandleEntry* last)
    {
        NativeArgument arg = default;
        FreeHandleRange(first, last, (HandleEntryAllocator*)@this, arg);
    }

    /// <summary>
    /// Frees ptr as one block whatever count says.
    /// </summary>
    internal static unsafe void FreeHandleEntryBlock(HandleEntryAllocator* @this, NativeHandleEntry* ptr, uint count)
    {
        ReleaseMemory((void*)ptr);
    }

    /// <summary>
    /// Walks in 8-byte steps and stops only when first equals last, so last must be reached exactly
    /// from first by whole entries. The allocator and arg parameters are not read.
    /// </summary>
    internal static unsafe void FreeHandleRange(NativeHandleEntry* first, NativeHandleEntry* last, HandleEntryAllocator* alVal, NativeArgument arg)
    {
        if ((nint)first != (nint)last)
        {
            do
            {
                void* p = (void*)((nint)first + 4);
                System.IntPtr target = new System.IntPtr(*(int*)p);
                System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
                gCHandle.Free();
                *(int*)p = 0;
                first = (NativeHandleEntry*)((nint)first + 8);
            }
            while (first != last);
        }
    }

    /// <summary>
    /// Single-entry form of the FreeHandleRange loop body: frees the handle at offset 4 and zeroes
    /// it.
    /// </summary>
    internal static unsafe void FreeSingleHandle(NativeHandleEntry* @this)
    {
        void* p = (void*)((nint)@this + 4);
        System.IntPtr target = new System.IntPtr(*(int*)p);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        gCHandle.Free();
        *(int*)p = 0;
    }

    /// <summary>
    /// Same as FreeSingleHandle for the entry at _Ptr; the allocator is not read.
    /// </summary>
    internal static unsafe void FreeHandleAt(HandleEntryAllocator* @this, NativeHandleEntry* _Ptr)
    {
        void* p = (void*)((nint)_Ptr + 4);
        System.IntPtr target = new System.IntPtr(*(int*)p);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        gCHandle.Free();
        *(int*)p = 0;
    }

    /// <summary>
    /// Copies the entries in [first, last) so that they end just before dest, working from the last
    /// entry backwards so that an overlapping destination further right is not overwritten before
    /// it is read. It returns the new start; for example, first A, last A+16 and dest D copy A+8 to
    /// D-8 and A to D-16, then return D-16.
    /// </summary>
    internal static unsafe NativeHandleEntry* CopyBackward(NativeHandleEntry* first, NativeHandleEntry* last, NativeHandleEntry* dest)
    {
        NativeHandleEntry* current = last;
        if (first != last)
        {
            do
            {
                current = (NativeHandleEntry*)((nint)current - 8);
                dest = (NativeHandleEntry*)((nint)dest - 8);
                AssignHandleEntry(dest, current);
            }
            while (current != first);
        }
        return dest;
    }

    /// <summary>
    /// Each AllocSegment form builds a ManagedSegment from its arguments and stores a new GCHandle
    /// to it at offset 0.
    /// </summary>
    internal static unsafe NativeSegment* AllocSegment(NativeSegment* @this, double dFreq, double dEKt, int nLvl)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(new ManagedSegment(dFreq, dEKt, nLvl));
        *(int*)@this = (int)handle.ToPointer();
        return @this;
    }

    internal static unsafe NativeSegment* AllocSegmentTyped(NativeSegment* @this, double dFreq, double dEKt, int nLvl, NativeSegment.EMSegmentType emType)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(new ManagedSegment(dFreq, dEKt, nLvl, emType));
        *(int*)@this = (int)handle.ToPointer();
        return @this;
    }

    internal static unsafe NativeSegment* AllocSegmentFromList(NativeSegment* @this, NativeDoubleVector* item)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(new ManagedSegment(ToDoubleArray(item)));
        *(int*)@this = (int)handle.ToPointer();
        return @this;
    }

    /// <summary>
    /// When obj's target is null, this slot's target is set to null. Otherwise this slot gets the
    /// result of ManagedSegment.Clone, so the two slots do not share the object this method hands
    /// over.
    /// </summary>
    internal static unsafe void CopySegment(NativeSegment* @this, NativeSegment* obj)
    {
        System.IntPtr target = new System.IntPtr(*(int*)obj);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        if (gCHandle.Target == null)
        {
            System.IntPtr target2 = new System.IntPtr(*(int*)@this);
            System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target2;
            gCHandle2.Target = null;
        }
        else
        {
            System.IntPtr target3 = new System.IntPtr(*(int*)obj);
            System.Runtime.InteropServices.GCHandle gCHandle3 = (System.Runtime.InteropServices.GCHandle)target3;
            object target4 = ((ManagedSegment)gCHandle3.Target).Clone();
            System.IntPtr target5 = new System.IntPtr(*(int*)@this);
            System.Runtime.InteropServices.GCHandle gCHandle4 = (System.Runtime.InteropServices.GCHandle)target5;
            gCHandle4.Target = target4;
        }
    }

    /// <summary>
    /// The self-assignment check avoids replacing a segment with its own clone.
    /// </summary>
    internal static unsafe NativeSegment* AssignSegment(NativeSegment* @this, NativeSegment* obj)
    {
        if (obj == @this)
        {
            return @this;
        }
        CopySegment(@this, obj);
        return @this;
    }

    /// <summary>
    /// The getters below all cast the target to ManagedSegment and pass the call on; a target of
    /// another type makes the cast throw.
    /// </summary>
    internal static unsafe NativeSegment.EMSegmentType GetSegmentType(NativeSegment* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return ((ManagedSegment)gCHandle.Target).GetSegmentType();
    }

    internal static unsafe int GetSegmentPointCount(NativeSegment* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return ((ManagedSegment)gCHandle.Target).GetPointCount();
    }

    internal static unsafe double GetSegmentStart(NativeSegment* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return ((ManagedSegment)gCHandle.Target).GetStart();
    }

    internal static unsafe double GetSegmentEnd(NativeSegment* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return ((ManagedSegment)gCHandle.Target).GetEnd();
    }

    /// <summary>
    /// The start from GetRange is written to *dFreq and the end to *dEKt, whatever the parameter
    /// names suggest.
    /// </summary>
    internal static unsafe void GetSegmentRange(NativeSegment* @this, double* dFreq, double* dEKt)
    {
        double end = default;
        double start = default;
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ((ManagedSegment)gCHandle.Target).GetRange(ref start, ref end);
        *dFreq = start;
        *dEKt = end;
    }

    internal static unsafe double GetSegmentValue(NativeSegment* @this, int nIdx)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return ((ManagedSegment)gCHandle.Target).GetValue(nIdx);
    }

    /// <summary>
    /// Calls IsEqual on this slot's segment, with obj's segment as the argument.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SegmentsEqual(NativeSegment* @this, NativeSegment* obj)
    {
        System.IntPtr target = new System.IntPtr(*(int*)obj);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ManagedSegment item = (ManagedSegment)gCHandle.Target;
        System.IntPtr target2 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target2;
        return ((ManagedSegment)gCHandle2.Target).IsEqual(item);
    }

    /// <summary>
    /// Asks whether this slot's segment contains obj's segment within dTol, using
    /// ManagedSegment.Contains.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SegmentContains(NativeSegment* @this, NativeSegment* obj, double dTol)
    {
        System.IntPtr target = new System.IntPtr(*(int*)obj);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ManagedSegment item = (ManagedSegment)gCHandle.Target;
        System.IntPtr target2 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target2;
        return ((ManagedSegment)gCHandle2.Target).Contains(item, dTol);
    }

    /// <summary>
    /// Frees the handle and zeroes offset 0; the slot must be allocated again before any getter
    /// reads it.
    /// </summary>
    internal static unsafe void FreeSegment(NativeSegment* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        gCHandle.Free();
        *(int*)@this = 0;
    }

    /// <summary>
    /// Stores a handle to a new, empty ManagedLine at offset 0.
    /// </summary>
    internal static unsafe NativeLine* AllocLine(NativeLine* @this)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(new ManagedLine());
        *(int*)@this = (int)handle.ToPointer();
        return @this;
    }

    /// <summary>
    /// pLine is a segment slot; its ManagedSegment target is handed to the ManagedLine constructor.
    /// </summary>
    internal static unsafe NativeLine* AllocLineFromSegment(NativeLine* @this, NativeSegment* pLine)
    {
        System.IntPtr target = new System.IntPtr(*(int*)pLine);
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(new ManagedLine((ManagedSegment)((System.Runtime.InteropServices.GCHandle)target).Target));
        *(int*)@this = (int)handle.ToPointer();
        return @this;
    }

    /// <summary>
    /// Same null-or-clone rule as CopySegment, using ManagedLine.Clone.
    /// </summary>
    internal static unsafe void CopyLine(NativeLine* @this, NativeLine* obj)
    {
        System.IntPtr target = new System.IntPtr(*(int*)obj);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        if (gCHandle.Target == null)
        {
            System.IntPtr target2 = new System.IntPtr(*(int*)@this);
            System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target2;
            gCHandle2.Target = null;
        }
        else
        {
            System.IntPtr target3 = new System.IntPtr(*(int*)obj);
            System.Runtime.InteropServices.GCHandle gCHandle3 = (System.Runtime.InteropServices.GCHandle)target3;
            object target4 = ((ManagedLine)gCHandle3.Target).Clone();
            System.IntPtr target5 = new System.IntPtr(*(int*)@this);
            System.Runtime.InteropServices.GCHandle gCHandle4 = (System.Runtime.InteropServices.GCHandle)target5;
            gCHandle4.Target = target4;
        }
    }

    /// <summary>
    /// The self-assignment check avoids replacing a line with its own clone.
    /// </summary>
    internal static unsafe NativeLine* AssignLine(NativeLine* @this, NativeLine* obj)
    {
        if (obj == @this)
        {
            return @this;
        }
        CopyLine(@this, obj);
        return @this;
    }

    internal static unsafe int GetLineSegmentCount(NativeLine* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return ((ManagedLine)gCHandle.Target).GetCount();
    }

    internal static unsafe int GetLineFrequencyCount(NativeLine* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return ((ManagedLine)gCHandle.Target).GetFrequencyCount();
    }

    /// <summary>
    /// The segment object held by p2DPoint is passed to Add as it is; no clone is made here.
    /// </summary>
    internal static unsafe void AddLineSegment(NativeLine* @this, NativeSegment* p2DPoint)
    {
        System.IntPtr target = new System.IntPtr(*(int*)p2DPoint);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ManagedSegment item = (ManagedSegment)gCHandle.Target;
        System.IntPtr target2 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target2;
        ((ManagedLine)gCHandle2.Target).Add(item);
    }

    /// <summary>
    /// Removes the segment at index nPt through ManagedLine.RemoveAt.
    /// </summary>
    internal static unsafe void RemoveLineSegment(NativeLine* @this, int nPt)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ((ManagedLine)gCHandle.Target).RemoveAt(nPt);
    }

    /// <summary>
    /// Replaces the segment at index nPt with the object held by pPoint, again without a clone made
    /// here.
    /// </summary>
    internal static unsafe void SetLineSegment(NativeLine* @this, int nPt, NativeSegment* pPoint)
    {
        System.IntPtr target = new System.IntPtr(*(int*)pPoint);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ManagedSegment item = (ManagedSegment)gCHandle.Target;
        System.IntPtr target2 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target2;
        ((ManagedLine)gCHandle2.Target).SetAt(nPt, item);
    }

    /// <summary>
    /// Like GetSegmentRange, this writes the start to *dFreq and the end to *dEKt.
    /// </summary>
    internal static unsafe void GetLineRange(NativeLine* @this, double* dFreq, double* dEKt)
    {
        double end = default;
        double start = default;
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ((ManagedLine)gCHandle.Target).GetRange(ref start, ref end);
        *dFreq = start;
        *dEKt = end;
    }

    /// <summary>
    /// *bReversed is written on every return, true or false, with the flag that Evaluate set
    /// through its ref argument; it starts as false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EvaluateLine(NativeLine* @this, NativeLine* obj, double dTol, bool* bReversed)
    {
        bool result = false;
        System.IntPtr target = new System.IntPtr(*(int*)obj);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ManagedLine item = (ManagedLine)gCHandle.Target;
        System.IntPtr target2 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target2;
        bool result2 = ((ManagedLine)gCHandle2.Target).Evaluate(item, dTol, ref result);
        *bReversed = result;
        return result2;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LinesEqual(NativeLine* @this, NativeLine* obj)
    {
        System.IntPtr target = new System.IntPtr(*(int*)obj);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ManagedLine item = (ManagedLine)gCHandle.Target;
        System.IntPtr target2 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target2;
        return ((ManagedLine)gCHandle2.Target).IsEqual(item);
    }

    /// <summary>
    /// Checks whether this slot's line contains obj's line within dTol, using ManagedLine.Contains.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LineContains(NativeLine* @this, NativeLine* obj, double dTol)
    {
        System.IntPtr target = new System.IntPtr(*(int*)obj);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        ManagedLine item = (ManagedLine)gCHandle.Target;
        System.IntPtr target2 = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle2 = (System.Runtime.InteropServices.GCHandle)target2;
        return ((ManagedLine)gCHandle2.Target).Contains(item, dTol);
    }

    /// <summary>
    /// Looks up the value for frequency number nFreqNo through ManagedLine.GetValue.
    /// </summary>
    internal static unsafe double GetLineValue(NativeLine* @this, int nFreqNo)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return ((ManagedLine)gCHandle.Target).GetValue(nFreqNo);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LineIsValid(NativeLine* @this)
    {
        System.IntPtr target = new System.IntPtr(*(int*)@this);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)target;
        return ((ManagedLine)gCHandle.Target).IsValid();
    }

    /// <summary>
    /// Stores the status at offset 0 and a new context at offset 4. The context is written with 1
    /// only when the status is nonzero. DisposeContextGuard writes 0 under the same test, so both
    /// must see the same status field.
    /// </summary>
    internal static unsafe NativeContextGuard* InitContextGuard(NativeContextGuard* @this)
    {
        *(int*)@this = 0;
        *(int*)@this = GetContextStatus();
        // The context is created and stored at offset 4 whatever the status is, so
        // DisposeContextGuard can always read that word.
        NativeContext2* ptr = CreateContext();
        *(int*)((nint)@this + 4) = (int)ptr;
        if (*(int*)@this != 0)
        {
            WriteContext(ptr, 1u, null);
        }
        return @this;
    }

    /// <summary>
    /// Writes 0 to the context only when the status field is nonzero, which pairs with the write of
    /// 1 made by InitContextGuard.
    /// </summary>
    internal static unsafe void DisposeContextGuard(NativeContextGuard* @this)
    {
        if (*(int*)@this != 0)
        {
            WriteContext((NativeContext2*)(*(int*)((nint)@this + 4)), 0u, null);
        }
    }

    /// <summary>
    /// Calls ReadContext with 1 and returns the slot unchanged; nothing is stored in it.
    /// </summary>
    internal static unsafe NativeInitHandle* InitHandle(NativeInitHandle* @this)
    {
        ReadContext(null, 1u, null);
        return @this;
    }

    /// <summary>
    /// ReadContext is called with 1 before UnloadStep is registered to run at unload; UnloadStep
    /// itself calls it with 0. ResolveFunctionPointer takes UnloadStep's metadata token.
    /// </summary>
    internal static unsafe void RunUnloadSequence()
    {
        ReadContext(null, 1u, null);
        // The uninitializer is registered only after ReadContext(1) has run, so the UnloadStep
        // call with 0 comes later, during uninitialization.
        AddUninitializer(ResolveFunctionPointer((delegate*<void*>)((System.Action)UnloadStep).Method.MetadataToken));
    }

    internal static unsafe void UnloadStep()
    {
        ReadContext(null, 0u, null);
    }

    /// <summary>
    /// Returns false only when primarySlot is 0 or 1 and secondarySlot is uint.MaxValue. For
    /// example, primary MaxValue gives true at once; primary 5 with secondary MaxValue gives true
    /// at the last test; primary 1 with secondary MaxValue gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllDeadFlagsClear()
    {
        int result;
        if (primarySlot == uint.MaxValue)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        if ((byte)result == 0)
        {
            return true;
        }

        int result2;
        if (secondarySlot == uint.MaxValue)
        {
            result2 = 0;
        }
        else
        {
            result2 = 1;
        }
        if ((byte)result2 != 0)
        {
            return true;
        }

        int result3;
        if (primarySlot != 1 && primarySlot != 0)
        {
            result3 = 1;
        }
        else
        {
            result3 = 0;
        }

        return (byte)result3 != 0;
    }

    /// <summary>
    /// Returns 0 regardless of _Memory.
    /// </summary>
    internal static unsafe int KeepAliveReturnZero(void* _Memory)
    {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when per-process data exists but was not initialized, or when native data exists and
    /// neither the native initialized flag nor the startup state shows any start.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldUnload()
    {
        int result;
        if ((HasPerProcessData() && !perProcessInitialized) || (HasNativeData() && !nativeInitialized && nativeStartupState == __enative_startup_state.__uninitialized))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return (byte)result != 0;
    }

    /// <summary>
    /// Setting teardownArmed to zero makes OnUnloadEvent skip teardown.
    /// </summary>
    internal static void ResetTeardownArmed()
    {
        teardownArmed = 0;
    }

    /// <summary>
    /// Setting teardownStarted to zero lets OnUnloadEvent run teardown again.
    /// </summary>
    internal static void ResetTeardownStarted()
    {
        teardownStarted = 0;
    }

    /// <summary>
    /// The reset methods here each restore one flag or state to its starting value and touch
    /// nothing else.
    /// </summary>
    internal static void ResetIsInitialized()
    {
        isInitialized = false;
    }

    internal static void ResetPendingState()
    {
        pendingState = LoadProgress.State.NotStarted;
    }

    internal static void ResetPreviousState()
    {
        previousState = LoadProgress.State.NotStarted;
    }

    internal static void ResetDefaultState()
    {
        defaultState = LoadProgress.State.NotStarted;
    }

    internal static void ResetCurrentState()
    {
        currentState = LoadProgress.State.NotStarted;
    }

    /// <summary>
    /// The message is stored in the slot first, and then the module load is aborted.
    /// </summary>
    internal static unsafe void OnInitFailure(NativeContext* @this)
    {
        SetHandleTarget((GCHandleSlot*)@this, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        AbortModuleLoad();
    }


    /// <summary>
    /// The message is stored before the handler is registered, so the slot describes this step
    /// while it runs.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void RegisterUnloadHandler(NativeContext* @this)
    {
        SetHandleTarget((GCHandleSlot*)@this, "The C++ module failed to load during registration for the unload events.\n");
        RegisterHandler(new System.EventHandler(OnUnloadEvent));
    }

    /// <summary>
    /// Runs the registered uninitializers, such as the UnloadStep added by RunUnloadSequence.
    /// </summary>
    internal static void Unload()
    {
        RunUninitializers();
    }

    /// <summary>
    /// Clears the per-process flag. If the startup lock is held, it starts a session, puts the
    /// native state back to uninitialized and drops the lock flag. It then clears nativeInitialized
    /// and returns 0 whatever hInstance is.
    /// </summary>
    internal static unsafe int TeardownProcess(void* hInstance)
    {
        PrepareStartup();
        perProcessInitialized = false;
        if (startupLockHeld)
        {
            StartSession();
            nativeStartupState = __enative_startup_state.__uninitialized;
            startupLockHeld = false;
        }

        nativeInitialized = false;
        return 0;
    }

    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnUnloadEvent(object obj, System.EventArgs ea)
    {
        // Teardown runs at most once. It needs a nonzero teardownArmed, and only the caller that
        // swaps teardownStarted from 0 to 1 goes on, so repeated or concurrent unload events do
        // nothing. ResetTeardownStarted re-arms this gate and ResetTeardownArmed disables it.
        if (teardownArmed != 0 && System.Threading.Interlocked.Exchange(ref teardownStarted, 1) == 0)
        {
            // The count is decremented before the uninitializers run, but FinalizeDomain waits for
            // them. For example, a count of 2 becomes 1 and skips FinalizeDomain, while 1 becomes
            // 0 and finalizes after the uninitializers.
            bool lastDomain = System.Threading.Interlocked.Decrement(ref activeDomainCount) == 0;
            RunUninitializers();
            if (lastDomain)
            {
                FinalizeDomain();
            }
        }
    }

    /// <summary>
    /// Runs the same decrement, unload and finalize sequence as OnUnloadEvent, but without the
    /// teardown flags.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    internal unsafe static void OnUnloadException(NativeContext* @this, System.Exception ex)
    {
        try
        {
            bool lastDomain = System.Threading.Interlocked.Decrement(ref activeDomainCount) == 0;
            Unload();
            if (lastDomain)
            {
                FinalizeDomain();
            }
        }
        catch (System.Exception ex3)
        {
            // A failure during the cleanup is logged together with the original exception ex, so
            // neither is lost.
            LogNestedException(ex, ex3);
        }
        catch
        {
            // Catches thrown objects that are not System.Exception; the original ex is logged with
            // no second exception.
            LogNestedException(ex, null);
        }
    }
}
