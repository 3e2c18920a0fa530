using System;
using System.Runtime.InteropServices;
using System.Text;
using Agilent.CTD.Calibration;

/// <summary>
/// What the exports read from and write to their native arguments, in the 32-bit layouts of this
/// image. GcRoot, ObjectRoot and ReporterRoot hold a GCHandle as a 4-byte int at +0. A
/// NativeStringArray or NativeStringSet keeps begin at +4, end at +8 and capacity at +12 over
/// 28-byte narrow strings (NativeText); a NativeValueArray keeps the same three fields over 4-byte
/// ints. Their blocks come from AllocateBlock and go back through ReleaseMemory.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// The cal kit controller's slot, made once by GetSharedSlot.
    /// </summary>
    internal static unsafe ObjectSlot* sharedSlot;

    private static unsafe object GetRootTarget(void* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return handle.Target;
    }

    internal static unsafe ErrorCorrectionManager GetManager(GcRoot* root)
    {
        return (ErrorCorrectionManager)GetRootTarget(root);
    }

    internal static unsafe object GetConnection(GcRoot* root)
    {
        return GetRootTarget(root);
    }

    internal static unsafe object Unwrap(ObjectRoot* root)
    {
        return GetRootTarget(root);
    }

    internal static unsafe ReportError Unwrap(ReporterRoot* root)
    {
        return (ReportError)GetRootTarget(root);
    }

    /// <summary>
    /// The root keeps its handle; only the handle's target changes.
    /// </summary>
    internal static unsafe void StoreObject(ObjectRoot* root, object value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Target = value;
    }

    internal static unsafe string[] ToStringArray(NativeStringArray* array)
    {
        return ReadTextVector(array);
    }

    internal static unsafe string[] ToStringArray(NativeStringSet* set)
    {
        return ReadTextVector(set);
    }

    private static unsafe string[] ReadTextVector(void* vector)
    {
        uint begin = (uint)*(int*)((nint)vector + 4);
        string[] result = new string[((uint)*(int*)((nint)vector + 8) - begin) / 28];
        for (int i = 0; i < result.Length; i++)
        {
            NativeText* text = (NativeText*)(begin + (uint)i * 28);
            result[i] = Marshal.PtrToStringAnsi((IntPtr)GetTextBuffer(text), *(int*)((nint)text + 20));
        }
        return result;
    }

    internal static unsafe int[] ToValueArray(NativeValueArray* array)
    {
        uint begin = (uint)*(int*)((nint)array + 4);
        int[] result = new int[((uint)*(int*)((nint)array + 8) - begin) >> 2];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = *(int*)(begin + (uint)i * 4);
        }
        return result;
    }

    /// <summary>
    /// Replaces the array's contents with copies of the strings; a null array leaves it empty.
    /// The strings and the block that the array held before are released.
    /// </summary>
    internal static unsafe void CopyToNative(string[] source, NativeStringArray* target)
    {
        uint begin = (uint)*(int*)((nint)target + 4);
        if (begin != 0)
        {
            for (uint item = begin; item != (uint)*(int*)((nint)target + 8); item += 28)
            {
                DisposeText((NativeText*)item);
            }
            ReleaseMemory((void*)begin);
        }
        *(int*)((nint)target + 4) = 0;
        *(int*)((nint)target + 8) = 0;
        *(int*)((nint)target + 12) = 0;
        if (source == null || source.Length == 0)
        {
            return;
        }
        uint block = (uint)AllocateBlock((uint)source.Length * 28);
        if (block == 0)
        {
            throw new OutOfMemoryException();
        }
        *(int*)((nint)target + 4) = (int)block;
        *(int*)((nint)target + 8) = (int)block;
        *(int*)((nint)target + 12) = (int)(block + (uint)source.Length * 28);
        foreach (string item in source)
        {
            // Each string starts empty, its text in place, and takes the item's 8-bit text; the
            // end moves past it once it is made.
            byte[] bytes = Encoding.Default.GetBytes((item ?? "") + "\0");
            uint end = (uint)*(int*)((nint)target + 8);
            *(int*)(end + 20) = 0;
            *(int*)(end + 24) = 15;
            *(byte*)(end + 4) = 0;
            fixed (byte* text = bytes)
            {
                AppendText((NativeText*)end, (sbyte*)text);
            }
            *(int*)((nint)target + 8) = (int)(end + 28);
        }
    }
}
