/*
 * Exposes a single wrapper around the native plugin host for the whole process and passes plugin
 * loading from a file or directory to the CalKitFilePlugins singleton.
 */
using System;
using System.Runtime.InteropServices;
using CalKitEditor;
using Microsoft.VisualC;

public sealed partial class SafeCalKitHandle : NativeHandleBase
{
    public unsafe SafeCalKitHandle(PluginHost* host, [MarshalAs(UnmanagedType.U1)] bool owns) : base(host, owns)
    {
    }
    public new unsafe PluginHost* GetHandle() { return (PluginHost*)this.handle; }
    unsafe public new PluginHost* RawHandle()
    {
        return (PluginHost*)this.handle;
    }
    /// <summary>
    /// The nested holder creates the instance the first time it is used; because owns is false,
    /// disposing it never frees the host.
    /// </summary>
    static public SafeCalKitHandle Instance { get { return InstanceHolder.Instance; } }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool LoadFromAssembly(System.String path)
    {
        return CalKitFilePlugins.Instance.LoadCalKitFilePluginsFromAssembly(path);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool LoadFromDirectory(System.String directory)
    {
        return CalKitFilePlugins.Instance.LoadCalKitFilePluginsFromDirectory(directory);
    }
    /// <summary>
    /// Clears plugins through the host pointer directly, without nulling or freeing the handle.
    /// </summary>
    public unsafe void Close() { Module1.ClearPlugins((PluginHost*)this.handle); }
    private class InstanceHolder
    {
        static public readonly unsafe SafeCalKitHandle Instance = new SafeCalKitHandle(Module1.GetOrCreatePluginHost(), false);
    }
}
