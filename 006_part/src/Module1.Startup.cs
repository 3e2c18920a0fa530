/*
 * Supports module startup from a native context whose first four bytes hold a GC handle.
 * ReserveHandle allocates that handle. RunProtected then stores an error message in it, raises
 * activeDomainCount and runs the load step. On failure it calls OnUnloadException, but only if the
 * count was raised, and logs using the stored message. A lazily created lock object with a use
 * count guards the process and domain block setup. ResolveFunctionPointer maps a method token to a
 * callable pointer.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static unsafe void RunProtected(NativeContext* pThis)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleTarget((GCHandleSlot*)pThis, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// Raising the count inside a constrained finally keeps it and the flag assignment
				// from being split by an asynchronous abort, so the handlers below see flag set
				// exactly when the count was raised.
				Interlocked.Increment(ref activeDomainCount);
				flag = true;
			}
			RunLoadStep(pThis);
		}
		catch (Exception ex)
		{
			if (flag)
			{
				OnUnloadException(pThis, ex);
			}
			LogException(GetHandleTarget((GCHandleSlot*)pThis), ex);
		}
		catch
		{
			// Handles thrown objects not derived from Exception, passing null as the exception.
			if (flag)
			{
				OnUnloadException(pThis, null);
			}
			LogException(GetHandleTarget((GCHandleSlot*)pThis), null);
		}
	}

	internal static unsafe NativeContext* ReserveHandle(NativeContext* pThis)
	{
		AllocNullHandle((GCHandleSlot*)pThis);
		return pThis;
	}

	internal static unsafe void ReleaseHandle(NativeContext* pThis)
	{
		FreeHandle((GCHandleSlot*)pThis);
	}

	[DebuggerStepThrough]
	internal static unsafe GCHandleSlot* AllocNullHandle(GCHandleSlot* _this)
	{
		// A handle with no target reserves the slot; its value is kept as a 32-bit int, and
		// FreeHandle writes 0 back after freeing it.
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(int*)_this = (int)handle.ToPointer();
		return _this;
	}

	[DebuggerStepThrough]
	internal static unsafe void FreeHandle(GCHandleSlot* _this)
	{
		IntPtr handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = (GCHandle)handle;
		gCHandle.Free();
		*(int*)_this = 0;
	}

	[DebuggerStepThrough]
	internal static unsafe GCHandleSlot* SetHandleTarget(GCHandleSlot* _this, string _Right)
	{
		IntPtr handle = new IntPtr(*(int*)_this);
		GCHandle obj = (GCHandle)handle;
		obj.Target = _Right;
		return _this;
	}

	internal static unsafe string GetHandleTarget(GCHandleSlot* _this)
	{
		IntPtr handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = (GCHandle)handle;
		return (string)gCHandle.Target;
	}

	[DebuggerStepThrough]
	internal static unsafe ValueType GetSharedBufferHandle()
	{
		if (sharedBuffer != null)
		{
			IntPtr ptr = new IntPtr(sharedBuffer);
			return (ValueType)GCHandle.FromIntPtr(ptr);
		}
		return null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool HasLockTarget()
	{
		int result;
		if (GetLockTarget() == null)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (byte)result != 0;
	}

	[DebuggerStepThrough]
	internal static unsafe void InitLockState()
	{
		// The first call creates the lock object and resets lockCount, so two calls leave it at 2,
		// and two LeaveCounter calls bring it back to 0, which releases the target.
		if (!HasLockTarget())
		{
			object value = new object();
			sharedBuffer = null;
			StoreLockTarget(value);
			lockCount = 0;
		}
		lockCount = lockCount + 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool TryEnterLock()
	{
		bool result = false;
		if (HasLockTarget())
		{
			Monitor.Enter(GetLockTarget());
			result = true;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (HasLockTarget())
		{
			Monitor.Exit(GetLockTarget());
			result = true;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool EnsureLockState()
	{
		InitLockState();
		return HasLockTarget();
	}

	[DebuggerStepThrough]
	internal static void LeaveCounter()
	{
		lockCount = lockCount - 1;
		if (lockCount == 0)
		{
			ReleaseLockTarget();
		}
	}

	[DebuggerStepThrough]
	internal static unsafe int InitProcessBlock()
	{
		int result = 0;
		if (EnsureLockState())
		{
			// Both block initializers take 128 unmanaged bytes, start with begin equal to end and
			// set the size field to 32; InitProcessBlock returns 1 only when a lock target exists.
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			processBlockBegin = DuplicateBlock(intPtr.ToPointer());
			processBlockEnd = processBlockBegin;
			processBlockSize = 32u;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal static unsafe int InitDomainBlock()
	{
		if (EnsureLockState())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			domainBlockBegin = DuplicateBlock(intPtr.ToPointer());
			domainBlockEnd = domainBlockBegin;
			domainBlockSize = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetCurrentModuleHandle()
	{
		return typeof(ModuleMarker).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> native)
	{
		ModuleHandle moduleHandle = GetCurrentModuleHandle();
		// The pointer value is read as a metadata token in this module, resolved to a method, and
		// replaced with that method's runtime function pointer.
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)(void*)native);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
