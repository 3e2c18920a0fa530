using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// How far a step of the module's load has come.
/// </summary>
internal static class LoadProgress
{
    internal enum State
    {
        NotStarted
    }
}

/// <summary>
/// Where the native startup of this image stands.
/// </summary>
internal enum __enative_startup_state
{
    __uninitialized,
    __initialized
}

/// <summary>
/// A type of this module: GetCurrentModuleHandle reads the module from it.
/// </summary>
internal class ModuleMarker
{
}

/// <summary>
/// The module's load and unload state. The load (RunLoadStep, run by RunProtected) makes two
/// uninitializer blocks: the per-process one from processBlockBegin to processBlockEnd, and the
/// per-domain one from domainBlockBegin to domainBlockEnd. Each holds function pointers that the
/// unload calls from the last back to the first. Each block entered the counted lock once, and
/// leaves it when it is run. The blocks are kept as void*, as domainBlockBegin is.
/// </summary>
internal partial class Module1
{
    internal static uint primarySlot;

    internal static uint secondarySlot;

    internal static unsafe void* processBlockBegin;

    internal static unsafe void* processBlockEnd;

    internal static uint processBlockSize;

    /// <summary>
    /// Domains loaded and not yet unloaded; the one that takes it back to 0 finalizes.
    /// </summary>
    internal static int activeDomainCount;

    internal static bool perProcessInitialized;

    internal static bool nativeInitialized;

    internal static __enative_startup_state nativeStartupState;

    /// <summary>
    /// Set when the native startup ran under this module's load.
    /// </summary>
    internal static bool startupLockHeld;

    /// <summary>
    /// This module's own context, the one ReadContext uses for a null context.
    /// </summary>
    internal static int moduleContext;

    private static object lockTarget;

    internal static object GetLockTarget()
    {
        return lockTarget;
    }

    internal static void StoreLockTarget(object value)
    {
        lockTarget = value;
    }

    internal static void ReleaseLockTarget()
    {
        lockTarget = null;
    }

    /// <summary>
    /// Per-process data are the statics that keep one address for the life of the process.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasPerProcessData()
    {
        return typeof(Module1).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Any(f => f.IsDefined(typeof(FixedAddressValueTypeAttribute), false));
    }

    /// <summary>
    /// Native data are reached through the entries this image imports.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasNativeData()
    {
        return typeof(Module1).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Any(m => (m.Attributes & MethodAttributes.PinvokeImpl) != 0);
    }

    /// <summary>
    /// The load step that RunProtected runs: the uninitializer blocks, the unload handlers, then the
    /// flags that ShouldUnload, TeardownProcess and OnUnloadEvent read.
    /// </summary>
    internal static unsafe void RunLoadStep(NativeContext* pThis)
    {
        InitProcessBlock();
        InitDomainBlock();
        RegisterUnloadHandler(pThis);
        perProcessInitialized = true;
        nativeInitialized = true;
        nativeStartupState = __enative_startup_state.__initialized;
        startupLockHeld = true;
        isInitialized = true;
        teardownArmed = 1;
    }

    /// <summary>
    /// Ends a load that cannot go on; the message stored in the context tells why.
    /// </summary>
    internal static void AbortModuleLoad()
    {
        throw new InvalidOperationException("The module load was aborted.");
    }

    /// <summary>
    /// Adds fn to the per-domain block, under the lock; RunUninitializers calls it.
    /// </summary>
    internal static unsafe void AddUninitializer(delegate*<void*> fn)
    {
        TryEnterLock();
        try
        {
            void** end = (void**)domainBlockEnd;
            if (end == null || (byte*)(end + 1) > (byte*)domainBlockBegin + domainBlockSize * 4)
            {
                throw new InvalidOperationException("The module has no room for another uninitializer.");
            }
            *end = fn;
            domainBlockEnd = end + 1;
        }
        finally
        {
            TryExitLock();
        }
    }

    /// <summary>
    /// Runs the per-domain block.
    /// </summary>
    internal static unsafe void RunUninitializers()
    {
        RunBlock(ref domainBlockBegin, ref domainBlockEnd);
    }

    /// <summary>
    /// Runs the per-process block.
    /// </summary>
    internal static unsafe void PrepareStartup()
    {
        RunBlock(ref processBlockBegin, ref processBlockEnd);
    }

    /// <summary>
    /// The last domain's teardown: the per-process block and the native startup.
    /// </summary>
    internal static unsafe void FinalizeDomain()
    {
        TeardownProcess(null);
    }

    /// <summary>
    /// Calls the entries from end back to begin, frees the block and leaves the lock counter. A
    /// block that is already gone is left alone.
    /// </summary>
    private static unsafe void RunBlock(ref void* begin, ref void* end)
    {
        if (begin == null)
        {
            return;
        }
        while (end > begin)
        {
            end = (void**)end - 1;
            ((delegate*<void>)(*(void**)end))();
        }
        Marshal.FreeHGlobal((IntPtr)begin);
        begin = null;
        end = null;
        LeaveCounter();
    }
}
