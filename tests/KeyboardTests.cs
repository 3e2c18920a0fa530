/*
 * Hosts the keyboard control in a shown form and drives it by clicking its buttons with
 * PerformClick and by sending key events to the X server through XTest. After each input, Pump
 * runs a short message loop so the form handles it. Front-panel input goes in through
 * Application.FilterMessage, whose result tells whether a filter consumed the message. xUnit makes
 * a new instance per test, so each test starts with a fresh form, empty text and focus on the A
 * key.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using KeyBoardSimulator;
using Xunit;

// 004: the on-screen keyboard hosted in a form, used as a user does (clicks on its keys, real key
// presses sent to the X display) and as the front-panel device does (its registered messages).
public class KeyboardTests : IDisposable
{
    /// <summary>
    /// X keysym values of the pressed keys; XKeysymToKeycode turns each into the display's keycode.
    /// </summary>
    const int Up = 0xff52, Down = 0xff54, Left = 0xff51, Right = 0xff53, Tab = 0xff09, Shift = 0xffe1;

    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
    [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, bool discard);
    [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
    [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, UIntPtr delay);
    [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);

    /// <summary>
    /// A null name opens the default display, taken from the DISPLAY environment variable, once for
    /// the class.
    /// </summary>
    static readonly IntPtr display = XOpenDisplay(IntPtr.Zero);
    readonly Form form = new Form();
    readonly KeyBoardControl kb = new KeyBoardControl();
    readonly TextBox text;

    public KeyboardTests()
    {
        form.Controls.Add(kb);
        form.ClientSize = kb.Size;
        form.Show();
        Pump();
        // The display sends key presses to the window under the pointer.
        var p = form.PointToScreen(new System.Drawing.Point(4, 4));
        // Screen -1 means the current screen; the point 4,4 inside the client area puts the
        // pointer on the form.
        XTestFakeMotionEvent(display, -1, p.X, p.Y, UIntPtr.Zero);
        Pump();
        // The control must contain exactly one TextBox, or Single throws.
        text = kb.Controls.OfType<TextBox>().Single();
    }

    public void Dispose() { form.Dispose(); }

    // A real message loop, as the program runs in: Application.Run pre-processes key messages
    // (dialog keys) where DoEvents does not.
    static void Pump()
    {
        // XSync flushes the faked events to the server first; the loop then runs for about 150 ms
        // until the timer stops itself and exits it.
        XSync(display, false);
        var context = new ApplicationContext();
        var timer = new Timer { Interval = 150 };
        timer.Tick += (s, e) => { timer.Stop(); context.ExitThread(); };
        timer.Start();
        Application.Run(context);
        timer.Dispose();
    }

    static void Press(params int[] keysyms)
    {
        // All keys go down in order and come up in reverse, so Press(Shift, Tab) gives a shifted
        // Tab.
        foreach (int k in keysyms) XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)k), true, UIntPtr.Zero);
        foreach (int k in keysyms.Reverse()) XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)k), false, UIntPtr.Zero);
        Pump();
    }

    /// <summary>
    /// Keys are found by label text, so a label used here must match exactly one button.
    /// </summary>
    Button Key(string label) { return kb.Controls.OfType<Button>().Single(b => b.Text == label); }

    void Click(params string[] labels) { foreach (string l in labels) Key(l).PerformClick(); Pump(); }

    /// <summary>
    /// Exactly one child control must have focus; its text names the focused key.
    /// </summary>
    string Focused() { return kb.Controls.Cast<Control>().Single(c => c.Focused).Text; }

    static bool Device(int msg, int wParam, int lParam)
    {
        // The message carries no window handle, and FilterMessage returns true when a registered
        // filter consumed it.
        var m = Message.Create(IntPtr.Zero, msg, (IntPtr)wParam, (IntPtr)lParam);
        return Application.FilterMessage(ref m);
    }

    [Fact]
    public void KeysTypeAtTheCaretReplacingTheSelection()
    {
        Click("H", "I", "SP", "7", "&");
        Assert.Equal("HI 7&", kb.TextEntry);
        kb.TextEntry = "abc";
        // Setting TextEntry puts the caret at the end: 3 for abc.
        Assert.Equal(3, text.SelectionStart);
        text.Select(1, 1);
        Click("X");
        Assert.Equal("aXc", kb.TextEntry);
        Assert.Equal(2, text.SelectionStart);
        text.Focus();
        // Keysym 0x7a types z at the caret, right after the clicked X.
        Press(0x7a);
        Assert.Equal("aXzc", kb.TextEntry);
    }

    [Fact]
    public void CapsSwitchesTheLetterKeysAndItsLabel()
    {
        Click("caps  off");
        // The letter keys are the buttons named b1 to b26; after the first click their labels read
        // a to z in order.
        Assert.Equal("abcdefghijklmnopqrstuvwxyz", string.Concat(kb.Controls.OfType<Button>().Where(b => b.Name.Length <= 3 && b.Name[0] == 'b' && int.Parse(b.Name.Substring(1)) <= 26).OrderBy(b => int.Parse(b.Name.Substring(1))).Select(b => b.Text)));
        // The first click relabelled the caps key CAPS  ON; q and 1 type as shown, clicking CAPS
        // ON makes Q type upper case, and the key reads caps  off again.
        Click("q", "1", "CAPS  ON", "Q");
        Assert.Equal("q1Q", kb.TextEntry);
        Assert.Equal("caps  off", Key("caps  off").Text);
    }

    [Fact]
    public void CaretButtonsStepOrCollapseTheSelection()
    {
        kb.TextEntry = "abcd";
        // From the end of abcd, >> stays at 4 and two << bring the caret to 2, where 1 goes in.
        Click(">>", "<<", "<<", "1");
        Assert.Equal("ab1cd", kb.TextEntry);
        text.Select(1, 3);
        // With a selection, << collapses it to its start and >> to its end instead of stepping; at
        // 0, << stays put.
        Click("<<", "2");
        Assert.Equal("a2b1cd", kb.TextEntry);
        text.Select(1, 3);
        Click(">>", "3");
        Assert.Equal("a2b13cd", kb.TextEntry);
        text.Select(0, 0);
        Click("<<", "4");
        Assert.Equal("4a2b13cd", kb.TextEntry);
    }

    [Fact]
    public void SelectAllClearAndBackspaceTakeTheSelectionFirst()
    {
        kb.TextEntry = "abcdef";
        text.Select(1, 2);
        // Backspace first removes the selection bc, then deletes the character before the caret,
        // and at the start does nothing.
        Click("Backspace");
        Assert.Equal("adef", kb.TextEntry);
        Click("Backspace");
        Assert.Equal("def", kb.TextEntry);
        Click("Backspace");
        Assert.Equal("def", kb.TextEntry);
        text.Select(1, 1);
        // Clear removes only the selected e when there is a selection; with none it empties the
        // text.
        Click("Clear");
        Assert.Equal("df", kb.TextEntry);
        Click("Clear");
        Assert.Equal("", kb.TextEntry);
        kb.TextEntry = "xyz";
        Click("Select All", "5");
        Assert.Equal("5", kb.TextEntry);
    }

    [Fact]
    public void ArrowKeysMoveOverTheGridWithWrap()
    {
        Assert.Equal("A", Focused());
        // Down from A reaches N, two Ups wrap to {, Down and Right reach B, Left from A wraps to
        // SP, and Right from SP wraps back to A.
        Press(Down);
        Assert.Equal("N", Focused());
        Press(Up);
        Press(Up);
        Assert.Equal("{", Focused());
        Press(Down);
        Press(Right);
        Assert.Equal("B", Focused());
        Press(Left);
        Press(Left);
        Assert.Equal("SP", Focused());
        Press(Right);
        Assert.Equal("A", Focused());
    }

    [Fact]
    public void TabStepsOneKeyAndLeavesAtTheEnds()
    {
        // Tab moves A to B, two Shift+Tabs go back past A to the caps key. From SP, Shift+Tab
        // reaches the comma key, and two Tabs from there pass SP and leave the keys for the
        // TextBox.
        Press(Tab);
        Assert.Equal("B", Focused());
        Press(Shift, Tab);
        Press(Shift, Tab);
        Assert.Equal("caps  off", Focused());
        Key("SP").Focus();
        Press(Shift, Tab);
        Assert.Equal(",", Focused());
        Press(Tab);
        Press(Tab);
        Assert.True(text.Focused);
    }

    [Fact]
    public void FrontPanelKnobMovesOneKeyPerFourStepsOneWay()
    {
        // The control's window handle is among the front-panel subscribers for knob and key
        // messages.
        Assert.Contains(FPSERVICELib.FPcontrol.Subscribers, s => s.Key == (int)kb.Handle && s.Value == FPSERVICELib.FpType.FPrpgORkey);
        // Three single steps right are consumed without moving focus; the fourth moves it from A
        // to B.
        for (int i = 0; i < 3; i++) Assert.True(Device(KBSMessageFilter.WM_TS_FPRPG, 1, 0));
        Assert.Equal("A", Focused());
        Device(KBSMessageFilter.WM_TS_FPRPG, 1, 0);
        Assert.Equal("B", Focused());
        // Counts -2 then +1 give 1, so four more steps right are needed.
        Device(KBSMessageFilter.WM_TS_FPRPG, -1, 0);
        Device(KBSMessageFilter.WM_TS_FPRPG, -1, 0);
        for (int i = 0; i < 3; i++) Device(KBSMessageFilter.WM_TS_FPRPG, 1, 0);
        Assert.Equal("B", Focused());
        Device(KBSMessageFilter.WM_TS_FPRPG, 1, 0);
        Assert.Equal("C", Focused());
        // Four calls of -2 move focus only one key, from C back to B.
        for (int i = 0; i < 4; i++) Device(KBSMessageFilter.WM_TS_FPRPG, -2, 0);
        Assert.Equal("B", Focused());
        // With the TextBox focused, knob steps do not move focus back to the keys.
        text.Focus();
        for (int i = 0; i < 4; i++) Device(KBSMessageFilter.WM_TS_FPRPG, 1, 0);
        Assert.True(text.Focused);
    }

    [Fact]
    public void FrontPanelOkKeyRaisesFPOKAndOtherKeysPassOn()
    {
        string entered = null;
        kb.FPOK += (s, e) => entered = ((KeyBoardControl)s).TextEntry;
        Click("O", "K");
        // Only the key message with 0xAF in the high word and 1 in the low word raises FPOK; the
        // 0xB0 one passes on and leaves entered null.
        Assert.False(Device(KBSMessageFilter.WM_TS_FPKEY, 0, 0xB0 << 16));
        Assert.Null(entered);
        Assert.True(Device(KBSMessageFilter.WM_TS_FPKEY, 0, 0xAF << 16 | 1));
        Assert.Equal("OK", entered);
        // A message number other than the registered front-panel ones is not consumed, even with
        // the same lParam.
        Assert.False(Device(0x100, 0, 0xAF << 16));
    }
}
