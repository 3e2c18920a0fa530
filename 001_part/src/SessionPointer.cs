/*
 * A four-byte sequential struct whose static helpers pass session merging and closing to Module1.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct SessionPointer
{
    public static unsafe void AssignPointers(SessionPointer* target, SessionPointer* source)
    {
        Module1.MergeSessions(target, source);
    }
    public static unsafe void ReleasePointer(SessionPointer* target)
    {
        Module1.CloseSession(target);
    }
}
