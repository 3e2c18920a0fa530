/*
 * Holds a raw native pointer and an ownership flag; when the flag is set, Dispose frees the
 * pointer through Module1.ReleaseMemory and clears it. The two derived classes return the same
 * stored pointer cast to their own state types.
 */
using Agilent.CTD.Calibration;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public abstract class NativeHandleBase : IDisposable
{
	/// <summary>
	/// Shared by every derived accessor; null means nothing is held and nothing is released.
	/// </summary>
	protected unsafe void* Handle;

	protected bool OwnsHandle;

	/// <summary>
	/// Starts empty but owning, so any pointer later put in Handle is freed on Dispose.
	/// </summary>
	public unsafe NativeHandleBase()
	{
		Handle = null;
		OwnsHandle = true;
	}

	public unsafe NativeHandleBase(void* pObj, [MarshalAs(UnmanagedType.U1)] bool bDeleteOnRelease)
	{
		Handle = pObj;
		OwnsHandle = bDeleteOnRelease;
	}

	public unsafe void* GetHandle()
	{
		return Handle;
	}

	[SpecialName]
	public unsafe void* HandleValue()
	{
		return Handle;
	}

	private unsafe void DestroyOwned()
	{
		if (OwnsHandle)
		{
			void* pObj = Handle;
			if (pObj != null)
			{
				Module1.ReleaseMemory(pObj);
			}
		}
	}

	private unsafe void FinalizeOwned()
	{
		if (OwnsHandle)
		{
			void* pObj = Handle;
			if (pObj != null)
			{
				Module1.ReleaseMemory(pObj);
			}
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IsNullHandle()
	{
		return Handle == null;
	}

	/// <summary>
	/// The disposing path and the finalizer path release an owned pointer in the same way; the
	/// disposing path then clears Handle, so a second Dispose releases nothing.
	/// </summary>
	protected virtual unsafe void DisposeHandle([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			if (OwnsHandle)
			{
				void* pObj = Handle;
				if (pObj != null)
				{
					Module1.ReleaseMemory(pObj);
					Handle = null;
				}
			}
		}
		else
		{
			FinalizeOwned();
		}
	}

	public void Dispose()
	{
		DisposeHandle(disposing: true);
		GC.SuppressFinalize(this);
	}
}

internal class ECalSimulation : NativeHandleBase, ISimulateECal
{
	/// <summary>
	/// Hides the base GetHandle with a typed view of the same pointer; callers holding a
	/// NativeHandleBase reference still get void*.
	/// </summary>
	public unsafe ECalState* GetHandle()
	{
		return (ECalState*)base.Handle;
	}

	[SpecialName]
	public unsafe ECalState* HandleValue()
	{
		return (ECalState*)base.Handle;
	}

	public virtual string _Deleted => null;
}

internal class TestsetHandle : NativeHandleBase, ITestsetInterface
{
	/// <summary>
	/// Passes the ownership choice straight to the base; false makes Dispose leave the pointer
	/// alone.
	/// </summary>
	public unsafe TestsetHandle(TestsetState* pObj, [MarshalAs(UnmanagedType.U1)] bool bDeleteOnRelease)
		: base(pObj, bDeleteOnRelease)
	{
	}

	public unsafe TestsetState* GetHandle()
	{
		return (TestsetState*)base.Handle;
	}

	[SpecialName]
	public unsafe TestsetState* HandleValue()
	{
		return (TestsetState*)base.Handle;
	}

	public virtual string _Deleted => null;
}
