/*
 * Manages a plugin host that lives in native memory and points back to a managed plugin
 * collection. GetOrCreatePluginHost allocates the host once and calls InitializePluginHost, which
 * stores a GCHandle to CalKitFilePlugins.Instance in the first slot and zeroes a native record
 * list after it. Every accessor below reads that slot back into a GCHandle to reach the managed
 * object, so a host must be initialized before any of them is called.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using CalKitEditor;

internal partial class Module1
{
	[DllImport("nativert", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* AllocateNative(uint size);

	[DllImport("nativert", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void FreeNativeRaw(void* memory);

	[SuppressUnmanagedCodeSecurity]
	public static unsafe void ClearPluginRecords(PluginRecordList* list)
	{
		// Empties the list as a vector's clear does: end goes back to begin, the storage stays.
		*(int*)((byte*)list + 4) = *(int*)list;
	}

	[DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe SessionPointer* MergeSessions(SessionPointer* target, SessionPointer* source);

	[DllImport("nativert", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void CloseSession(SessionPointer* target);

	/// <summary>
	/// Stays null until GetOrCreatePluginHost first gets a non-null allocation; later calls return
	/// the same host.
	/// </summary>
	internal static unsafe PluginHost* CachedPluginHost;

	internal static unsafe PluginHost* InitializePluginHost(PluginHost* host, CalKitFilePlugins plugins)
	{
		// The handle slot at +0, then an empty record list: null begin, end and capacity.
		int* slots = (int*)host;
		// The handle keeps the managed plugins reachable from native memory; it is stored as an
		// int in slot 0, which every accessor reads back.
		slots[0] = (int)GCHandle.ToIntPtr(GCHandle.Alloc(plugins));
		slots[1] = slots[2] = slots[3] = 0;
		return host;
	}

	internal static unsafe void LaunchDialog(OwnerWindow* ownerWindow, [MarshalAs(UnmanagedType.U1)] bool modal, WindowStartupLocation location)
	{
		IntPtr owner = new IntPtr(ownerWindow);
		CalKitEditorDialogInterface.LaunchMainDialog(owner, modal, location);
	}

	internal static unsafe PluginHost* GetOrCreatePluginHost()
	{
		// If the allocation returned null, the cache is still null, so the next call tries again.
		if (CachedPluginHost == null)
		{
			PluginHost* memory = (PluginHost*)AllocateNative(32u);
			PluginHost* host = null;
			// Stays false only if InitializePluginHost throws, so the finally block frees the
			// memory then and keeps it on success.
			bool constructed = false;
			try
			{
				if (memory != null)
				{
					host = InitializePluginHost(memory, CalKitFilePlugins.Instance);
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					FreeNativeRaw(memory);
				}
			}
			CachedPluginHost = host;
		}
		return CachedPluginHost;
	}

	internal static unsafe PluginHost.EMExecutionEnvironment GetExecutionEnvironment(PluginHost* host)
	{
		// Turns the int in slot 0 back into the GCHandle that InitializePluginHost stored.
		GCHandle handle = (GCHandle)new IntPtr(*(int*)host);
		return ((CalKitFilePlugins)handle.Target).ExecutionEnvironment;
	}

	internal static unsafe void SetExecutionEnvironment(PluginHost* host, PluginHost.EMExecutionEnvironment environment)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)host);
		((CalKitFilePlugins)handle.Target).ExecutionEnvironment = environment;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AddPlugin(PluginHost* host, PluginRecord* record, [MarshalAs(UnmanagedType.U1)] bool owns)
	{
		// A null record is rejected before the handle is read, leaving the managed list unchanged.
		if (record == null)
		{
			return false;
		}
		// The record is wrapped with its owns flag and appended to the managed plugin list.
		GCHandle handle = (GCHandle)new IntPtr(*(int*)host);
		((CalKitFilePlugins)handle.Target).Plugins.Add(new CalKitFile(record, owns));
		return true;
	}

	internal static unsafe void ClearPlugins(PluginHost* host)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)host);
		((CalKitFilePlugins)handle.Target).Plugins.Clear();
		// The record list lives 4 bytes into the host, right after the handle slot, so managed and
		// native plugin lists are cleared together.
		ClearPluginRecords((PluginRecordList*)((byte*)host + 4));
	}
}
