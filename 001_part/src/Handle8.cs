using System.Runtime.InteropServices;

/// <summary>
/// Size = 4 fixes the struct at four bytes for native interop.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct Handle8
{
    public static unsafe void AssignPointers(Handle8* target, Handle8* source)
    {
        Module1.MergeSessions(target, source);
    }
    public static unsafe void ReleasePointer(Handle8* target)
    {
        Module1.CloseSession(target);
    }
}
