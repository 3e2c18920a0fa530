/*
 * Holds one raw native pointer and an ownership flag, and frees the pointer through
 * Module1.FreeNativeRaw only when it is owned. Dispose runs DisposeCore(true), which frees and
 * clears the pointer, then suppresses finalization. DisposeCore(false) goes through FinalizeHandle
 * to ReleaseOwnedHandle, which frees the pointer without clearing it. Subclasses hide the
 * accessors to return the pointer as their own native type.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

public abstract class NativeHandleBase : IDisposable
{
    protected unsafe void* handle;
    protected bool ownsHandle;
    public unsafe NativeHandleBase()
    {
        this.handle = null;
        // A default instance owns its pointer, so any handle later stored here is freed on
        // dispose.
        this.ownsHandle = true;
    }
    public unsafe NativeHandleBase(void* nativeHandle, [MarshalAs(UnmanagedType.U1)] bool owns)
    {
        this.handle = nativeHandle;
        this.ownsHandle = owns;
    }
    public unsafe void* GetHandle() { return this.handle; }
    unsafe public void* RawHandle()
    {
        return handle;
    }
    /// <summary>
    /// Leaves handle set after freeing, because it runs only on the non-disposing path.
    /// </summary>
    private unsafe void ReleaseOwnedHandle()
    {
        if (this.ownsHandle)
        {
            void* ptr = handle;
            if (ptr != null)
            {
                Module1.FreeNativeRaw(ptr);
            }
        }
    }
    private unsafe void FinalizeHandle()
    {
        ReleaseOwnedHandle();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool IsInvalid()
    {
        if (this.handle == null)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Either path frees the pointer only when it is owned and non-null; the dispose path then
    /// clears handle, so a second Dispose frees nothing.
    /// </summary>
    protected virtual unsafe void DisposeCore([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            if (this.ownsHandle)
            {
                void* ptr = handle;
                if (ptr != null)
                {
                    Module1.FreeNativeRaw(ptr);
                    this.handle = null;
                }
            }
        }
        else
        {
            FinalizeHandle();
        }
    }
    public void Dispose()
    {
        this.DisposeCore(true);
        // Skips finalization once the owned pointer has been freed.
        GC.SuppressFinalize(this);
    }
}
