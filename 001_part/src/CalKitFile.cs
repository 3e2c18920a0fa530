using CalKitEditor;
using Microsoft.VisualC;

internal partial class CalKitFile : NativeHandleBase, ICalKitFileFormat
{
    /// <summary>
    /// Reinterprets the base pointer as a plugin record.
    /// </summary>
    public new unsafe PluginRecord* GetHandle() { return (PluginRecord*)this.handle; }
    unsafe public new PluginRecord* RawHandle()
    {
        return (PluginRecord*)this.handle;
    }
}
