/*
 * Connects managed calibration-kit controller objects with native code. It declares the native
 * entry points from the nativert library, keeps fixed-address statics that native code can point
 * to, and stores managed objects in native memory as 32-bit GCHandle values. A controller or error
 * reporter goes into a 4-byte native slot through GCHandle.Alloc. It is read back by turning the
 * stored int into a GCHandle and casting its Target, and it is released with Free, after which the
 * slot is zeroed. The Try wrappers read the controller from its slot, call one of its members and
 * turn any exception into false, first reporting exceptions that are not ErrorCondition through
 * the controller. GetSharedSlot builds the shared controller slot on first use, so a slot has to
 * be written by its Allocate or Store method before anything reads or frees it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Agilent.CTD.Calibration;

internal partial class Module1
{
    /// <summary>
    /// Each static marked this way stays at one address for the life of the process, so native code
    /// can keep a pointer to it across garbage collections.
    /// </summary>
    [FixedAddressValueType]
    internal static int teardownStarted;

    [FixedAddressValueType]
    internal static LoadProgress.State currentState;

    [FixedAddressValueType]
    internal static bool isInitialized;

    [FixedAddressValueType]
    internal static LoadProgress.State previousState;

    [FixedAddressValueType]
    internal static int teardownArmed;

    [FixedAddressValueType]
    internal static LoadProgress.State pendingState;

    [FixedAddressValueType]
    internal static LoadProgress.State defaultState;

    [FixedAddressValueType]
    internal static uint domainBlockSize;

    /// <summary>
    /// Blocks of delegate*&lt;void&gt; entries, kept as void*: Mono cannot compile a method that
    /// reads or writes a field typed as a pointer to function pointers.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* domainBlockBegin;

    [FixedAddressValueType]
    internal static unsafe void* domainBlockEnd;

    [FixedAddressValueType]
    internal static unsafe void* sharedBuffer;

    [FixedAddressValueType]
    internal static int lockCount;

    /// <summary>
    /// ThisCall passes p0 as the native instance pointer, so every ThisCall import here expects a
    /// valid native object as its first argument. SetLastError lets managed callers read the native
    /// error code afterwards with Marshal.GetLastWin32Error. Each pointer argument is handed over
    /// unchanged, so a pointer into managed memory must stay pinned, with fixed or stackalloc, for
    /// the whole call.
    /// </summary>
    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeHandleWrapper* RetainNative(NativeHandleWrapper* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern BufferIterator* TransformVector(BufferIterator* p0, double* p1, double* p2);

    /// <summary>
    /// MarshalAs U1 reads the native return as a one-byte bool. Without it the marshaler would read
    /// a four-byte BOOL.
    /// </summary>
    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool IsRecordValid(NativeRecord* p0);

    /// <summary>
    /// sbyte* here points to an 8-bit, null-terminated character buffer. Compare the char*
    /// parameters of CompareName and SetObjectName, which are 16-bit UTF-16 characters in C#.
    /// </summary>
    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeText* AppendText(NativeText* p0, sbyte* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeText* ConcatText(NativeText* p0, NativeText* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DisposeText(NativeText* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* GetTextBuffer(NativeText* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern double ReadValue(NativeValue* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern double GetScaledValue(NativeValue* p0);

    /// <summary>
    /// p1 is a 16-bit char pointer. A C# string passed through fixed (char* p = s) gives a
    /// null-terminated buffer that suits it.
    /// </summary>
    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int CompareName(NativeHandleWrapper* p0, char* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeHandleWrapper* AddObject(NativeHandleWrapper* p0, NativeHandleWrapper* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeHandleWrapper* MergeObjects(NativeHandleWrapper* p0, NativeHandleWrapper* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* GetRecordName(NativeRecord* p0);

    /// <summary>
    /// Cdecl is the convention for the plain C-style memory helpers from here on, where the caller
    /// cleans the stack. ThisCall stays reserved for calls on a native object.
    /// </summary>
    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* ReallocMemory(void* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* FormatSource(NativeSource* p0, NativeOptions* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeRecord* ApplyFilter(NativeRecord* p0, NativeFilter* p1);

    /// <summary>
    /// StdCall imports such as CreateFilter take no instance pointer. The callee cleans the stack.
    /// </summary>
    [DllImport("nativert", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeFilter* CreateFilter();

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeHandleWrapper* SetObjectName(NativeHandleWrapper* p0, char* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeHandleWrapper* RenameObject(NativeHandleWrapper* p0, char* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ClearRecord(NativeRecord* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ReleaseObject(NativeHandleWrapper* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void FillMemory(void* p0, int p1);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetLastStatus();

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int CheckMemory(void* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int CompareMemory(void* p0, void* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int CopyMemoryRegion(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// AllocateBlock is the allocator GetSharedSlot uses for its 4-byte controller slot.
    /// GetSharedSlot hands the block to ReleaseMemory if construction fails.
    /// </summary>
    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* AllocateBlock(uint p0);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeStream* AppendStream(NativeStream* p0, NativeStream* p1);

    /// <summary>
    /// p0 and p1 go to native code as they are. A callback or context given here must stay valid
    /// for as long as the native side may use it.
    /// </summary>
    [DllImport("nativert", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void RegisterCallback(void* p0, NativeCallback* p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeStream* OpenStream(NativeStream* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int WriteBlock(void* p0, uint p1, void* p2, uint p3);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void FreeBlock(void* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ReleaseMemory(void* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void CloseStream(NativeStream* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeStream* ReadStreamLine(NativeStream* p0, sbyte** p1);

    [DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyRecord(NativeRecord* p0);

    /// <summary>
    /// There is no DllImport here, so this entry is not resolved by library name. Its body is in
    /// this image. The same applies to ReadContext, GetDefaultBuffer and ResetContext. The
    /// context's first 4 bytes take p1, and their previous value is returned.
    /// </summary>
    public unsafe static int WriteContext(NativeContext2* p0, uint p1, void* p2)
    {
        // The old value is read before the write, because returning it is the whole point of the
        // swap. Example: the context holds 5 and p1 is 7, so the call returns 5 and the context
        // then holds 7.
        int previous = *(int*)p0;
        *(int*)p0 = (int)p1;
        return previous;
    }

    [DllImport("nativert", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetContextStatus();

    [DllImport("nativert", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeContext2* CreateContext();

    /// <summary>
    /// As WriteContext; a null context is this module's own.
    /// </summary>
    public unsafe static int ReadContext(NativeContext2* p0, uint p1, void* p2)
    {
        // C# needs fixed to take the address of a static field. The pointer is only valid inside
        // this block, and WriteContext uses it and returns before the block ends.
        fixed (int* own = &moduleContext)
        {
            // Passing null is how a caller reaches the module's own context. Any non-null p0 is
            // used as given.
            return WriteContext(p0 != null ? p0 : (NativeContext2*)own, p1, p2);
        }
    }

    /// <summary>
    /// PreserveSig keeps the declared void* return exactly as the native body produces it, with no
    /// HRESULT translation.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* GetDefaultBuffer();

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SetErrorMode(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ResetContext();

    [DllImport("nativert", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SetTimeout(uint p0);

    /// <summary>
    /// Writes the message kept for a failed load, then the exception, to the error output.
    /// </summary>
    public static void LogException(string message, Exception ex)
    {
        // Write rather than WriteLine, so the exception text goes on the same line as the message.
        // A message that needs a separator must carry it itself.
        Console.Error.Write(message);
        Console.Error.WriteLine(ex);
    }

    /// <summary>
    /// No CharSet is given, so C# marshals p0 as a null-terminated ANSI copy of the string. That
    /// copy is only valid for the duration of the call.
    /// </summary>
    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void LogMessage(string p0);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void FlushLog();

    /// <summary>
    /// Writes a failure of the teardown (teardownFailure) and the exception that started it (cause).
    /// </summary>
    public static void LogNestedException(Exception cause, Exception teardownFailure)
    {
        // The teardown failure is printed first, then the original cause, each on its own line.
        Console.Error.WriteLine(teardownFailure);
        Console.Error.WriteLine(cause);
    }

    /// <summary>
    /// The handler runs when this domain unloads or, for the default domain, when the process
    /// exits.
    /// </summary>
    public static void RegisterHandler(EventHandler handler)
    {
        // Delegates combine, so calling RegisterHandler twice with the same handler runs it twice
        // for each event.
        AppDomain.CurrentDomain.DomainUnload += handler;
        AppDomain.CurrentDomain.ProcessExit += handler;
    }

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void StartSession();

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ValidateConfig(NativeConfig* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ShutdownSession();

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* DuplicateBlock(void* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* ExtendBlock(void* p0);

    [DllImport("nativert", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* NewBlock();

    internal static unsafe void FreeHandleSlot(HandleSlot* slot)
    {
        // The slot's first 4 bytes hold the handle value written by an earlier Alloc. Turning it
        // back into a GCHandle and freeing it lets the referenced object be collected.
        GCHandle handle = (GCHandle)new IntPtr(*(int*)slot);
        handle.Free();
        *(int*)slot = 0;
    }

    internal static unsafe void FreePairedHandle(PairedHandleSlot* slot)
    {
        // The paired slot holds two 4-byte handle values one after the other. Only the second, at
        // byte offset 4, is freed and zeroed here, and the first is left untouched.
        HandleSlot* second = (HandleSlot*)((nint)slot + 4);
        GCHandle handle = (GCHandle)new IntPtr(*(int*)second);
        handle.Free();
        *(int*)second = 0;
    }

    internal static unsafe sbyte* GetHolderText(TextHolder* holder)
    {
        // The holder's native text starts 12 bytes into the holder. A pointer to that embedded
        // text is passed to GetTextBuffer, and its result is returned unchanged.
        return GetTextBuffer((NativeText*)((nint)holder + 12));
    }

    internal static unsafe ObjectSlot* AllocateObjectSlot(ObjectSlot* slot, CalKitController controller)
    {
        // GCHandle.Alloc makes a normal handle that keeps the controller alive, at whatever
        // address the collector moves it to, until the handle is freed. Native memory can
        // therefore refer to it by the stored int.
        IntPtr handle = (IntPtr)GCHandle.Alloc(controller);
        *(int*)slot = (int)handle;
        return slot;
    }

    internal static unsafe CalKitController ReadObjectSlot(ObjectSlot* slot)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)slot);
        // Target is cast to CalKitController. If the slot holds a handle to an object of another
        // type, this throws InvalidCastException.
        return (CalKitController)handle.Target;
    }

    internal static unsafe ErrorReporterSlot* StoreErrorReporter(ErrorReporterSlot* slot, ReportError reporter)
    {
        // Same pattern as AllocateObjectSlot, but for a ReportError delegate. FreeErrorReporter is
        // the matching release for a slot written here.
        IntPtr handle = (IntPtr)GCHandle.Alloc(reporter);
        *(int*)slot = (int)handle;
        return slot;
    }

    internal static unsafe ReportError ReadErrorReporter(ErrorReporterSlot* slot)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)slot);
        // Reads the delegate back by the stored handle. The slot must still hold a live handle
        // from StoreErrorReporter.
        return (ReportError)handle.Target;
    }

    internal static unsafe void FreeErrorReporter(ErrorReporterSlot* slot)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)slot);
        handle.Free();
        *(int*)slot = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TrySetErrorReporter(ObjectSlot* slot, ErrorReporterSlot* reporter)
    {
        try
        {
            // The reporter is read from its own slot and passed to the controller's d. C# picks
            // the overload of d by argument type, so this call differs from the bool call in
            // TrySetXmlSaveAllowed.
            ReadObjectSlot(slot).d(ReadErrorReporter(reporter));
            return true;
        }
        catch (Exception ex)
        {
            // An ErrorCondition skips this branch and gives false without a new report. Any other
            // exception is wrapped and passed through the controller's j().a().a(...) before false
            // is returned.
            if (!(ex is ErrorCondition))
            {
                // Example: an exception with the message "boom" becomes an ErrorCondition with the
                // text "Unexpected error: boom", level ErrorEnumeration.Error and the source
                // string naming the setter.
                ReadObjectSlot(slot).j().a().a(new ErrorCondition("Unexpected error: " + ex.Message, ErrorEnumeration.Error, "CalKitManager.ErrorReporter.set"));
            }
            return false;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryGetShorthandConnectorGenders(ObjectSlot* slot)
    {
        try
        {
            // The result of h is returned directly. Both an h that returns false and a caught
            // exception give false.
            return ReadObjectSlot(slot).h();
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                // Same reporting path as in TrySetErrorReporter, with a source string naming the
                // getter.
                ReadObjectSlot(slot).j().a().a(new ErrorCondition("Unexpected error: " + ex.Message, ErrorEnumeration.Error, "CalKitManager.ErrorsReportShorthandConnectorGenders.get"));
            }
            return false;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TrySetShorthandConnectorGenders(ObjectSlot* slot, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        try
        {
            // value is passed to e. Success is reported as true only if e returns without
            // throwing.
            ReadObjectSlot(slot).e(value);
            return true;
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                ReadObjectSlot(slot).j().a().a(new ErrorCondition("Unexpected error: " + ex.Message, ErrorEnumeration.Error, "CalKitManager.ErrorsReportShorthandConnectorGenders.set"));
            }
            return false;
        }
    }

    /// <summary>
    /// As with TryGetShorthandConnectorGenders, false covers both "not allowed" and "read failed".
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryGetXmlSaveAllowed(ObjectSlot* slot)
    {
        try
        {
            // k's result is passed straight through, the same as h in
            // TryGetShorthandConnectorGenders.
            return ReadObjectSlot(slot).k();
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                ReadObjectSlot(slot).j().a().a(new ErrorCondition("Unexpected error: " + ex.Message, ErrorEnumeration.Error, "CalKitManager.AllowXMLSaveOfECalKits.get"));
            }
            return false;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TrySetXmlSaveAllowed(ObjectSlot* slot, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        try
        {
            // This calls the bool overload of d, selected by the argument type.
            ReadObjectSlot(slot).d(value);
            return true;
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                ReadObjectSlot(slot).j().a().a(new ErrorCondition("Unexpected error: " + ex.Message, ErrorEnumeration.Error, "CalKitManager.AllowXMLSaveOfECalKits.set"));
            }
            return false;
        }
    }

    /// <summary>
    /// The first call creates the controller slot; later calls return the pointer stored in
    /// sharedSlot. The result is null if allocation or construction fails, and nothing is stored
    /// then, so the next call tries again.
    /// </summary>
    internal static unsafe ObjectSlot* GetSharedSlot()
    {
        try
        {
            if (sharedSlot == null)
            {
                // 4 bytes is enough for the 32-bit handle value that AllocateObjectSlot writes
                // into the block.
                ObjectSlot* memory = (ObjectSlot*)AllocateBlock(4u);
                ObjectSlot* slot;
                bool constructed = false;
                try
                {
                    // If the allocation gave null, slot is null and constructed is still set to
                    // true. sharedSlot then stays null and null is returned. If
                    // CalKitController.e() throws, constructed stays false, the finally releases
                    // the block, and the outer catch returns null.
                    slot = memory != null ? AllocateObjectSlot(memory, CalKitController.e()) : null;
                    constructed = true;
                }
                finally
                {
                    // This check frees the block only when construction threw. A block that
                    // already holds the controller handle is kept.
                    if (!constructed)
                    {
                        ReleaseMemory(memory);
                    }
                }
                // sharedSlot is assigned only after construction succeeds, so it never points to a
                // half-built slot.
                sharedSlot = slot;
            }
            // Every call after the first successful one skips the allocation and lands here with
            // the cached pointer.
            return sharedSlot;
        }
        catch (Exception)
        {
            // Every exception from allocation or construction ends here, so callers get null and
            // no exception.
            return null;
        }
    }
}
