/*
 * Wraps a native PluginRecord pointer as a calkit file format, keeping the base class's ownership
 * rules and retyping the stored handle in both accessors.
 */
using CalKitEditor;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

internal partial class CalKitFile : NativeHandleBase, ICalKitFileFormat
{
    public unsafe CalKitFile(PluginRecord* record, [MarshalAs(UnmanagedType.U1)] bool owns) : base(record, owns)
    {
    }
    public new unsafe PluginRecord* GetHandle() { return (PluginRecord*)this.handle; }
    unsafe public new PluginRecord* RawHandle()
    {
        return (PluginRecord*)this.handle;
    }
}
