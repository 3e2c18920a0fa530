using System;
using System.Windows.Forms;
using KeyBoardSimulator;

// A form hosting the on-screen keyboard. It prints what was entered when the front panel's OK key
// raises FPOK and when the form closes. The "Front panel OK" button plays the device: it sends the
// OK key message that the front-panel service would send. The form's PageDown and PageUp play its
// knob: one step clockwise or back.
static class Program
{
    [STAThread]
    static void Main()
    {
        var keyboard = new KeyBoardControl();
        var form = new Form { Text = "Example004", ClientSize = new System.Drawing.Size(keyboard.Width, keyboard.Height + 30) };
        var ok = new Button { Text = "Front panel OK", Top = keyboard.Height, Left = 8, Width = 120, TabStop = false };
        ok.Click += (s, e) =>
        {
            var m = Message.Create(keyboard.Handle, KBSMessageFilter.WM_TS_FPKEY, IntPtr.Zero, (IntPtr)(0xAF << 16));
            Application.FilterMessage(ref m);
        };
        form.KeyPreview = true;
        form.KeyDown += (s, e) =>
        {
            if (e.KeyCode != Keys.PageDown && e.KeyCode != Keys.PageUp) return;
            var m = Message.Create(keyboard.Handle, KBSMessageFilter.WM_TS_FPRPG, (IntPtr)(e.KeyCode == Keys.PageDown ? 1 : -1), IntPtr.Zero);
            Application.FilterMessage(ref m);
            e.Handled = true;
        };
        keyboard.FPOK += (s, e) => Console.WriteLine("FPOK: " + keyboard.TextEntry);
        form.FormClosed += (s, e) => Console.WriteLine("Closed: " + keyboard.TextEntry);
        form.Controls.Add(keyboard);
        form.Controls.Add(ok);
        Application.Run(form);
    }
}
