// Stand-in for the cal kit editor's main dialog (a GUI not rebuilt here): it prints what it was
// handed, the owner window, whether it is modal and where it starts.
using System;

namespace CalKitEditor
{
    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner
    }

    public static class CalKitEditorDialogInterface
    {
        public static void LaunchMainDialog(IntPtr owner, bool modal, WindowStartupLocation location)
        {
            Console.WriteLine("Cal kit editor dialog: owner 0x{0:X}, {1}, {2}", owner.ToInt64(), modal ? "modal" : "modeless", location);
        }
    }
}
