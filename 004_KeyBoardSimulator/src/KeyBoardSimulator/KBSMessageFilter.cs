/*
 * Routes two registered window messages to a KeyBoardControl before normal dispatch. The
 * constructor subscribes a window handle with a COM service for both message kinds.
 * PreFilterMessage then forwards RPG messages with their WParam and LParam, and forwards key
 * messages only when the key code in LParam's high bits is the OK code. Every other message passes
 * through.
 */
using System;
using System.Windows.Forms;

namespace KeyBoardSimulator
{
    public class KBSMessageFilter : IMessageFilter
    {
        private const int FPKBD_OK = 0x00AF;

        private FPSERVICELib.FPcontrol fpsvc;
        private KeyBoardControl m_kbc;

        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "RegisterWindowMessage")]
        public static extern int RegisterWindowMessageA(string lpString);

        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string across the system, so any
        /// sender that registers these names posts matching ids.
        /// </summary>
        public static int WM_TS_FPRPG = RegisterWindowMessageA("WM_TS_FPRPG");
        public static int WM_TS_FPKEY = RegisterWindowMessageA("WM_TS_FPKEY");

        public KBSMessageFilter(int hWnd, KeyBoardControl kbc)
        {
            try
            {
                fpsvc = new FPSERVICELib.FPcontrol();
                ((FPSERVICELib.IFPcontrol5)fpsvc).Subscribe(hWnd, (int)FPSERVICELib.FpType.FPrpgORkey);
            }
            catch (Exception)
            {
            }
            this.m_kbc = kbc;
        }

        /// <summary>
        /// Retargets the filter at a new control without subscribing again.
        /// </summary>
        public void UpdateForm(KeyBoardControl kbc)
        {
            this.m_kbc = kbc;
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_TS_FPRPG)
            {
                m_kbc.HandleRPG((int)m.WParam, (int)m.LParam);
                // Returning true consumes the message, so it is not dispatched further.
                return true;
            }

            if (m.Msg == WM_TS_FPKEY)
            {
                // For example, an LParam of 0x00AF0000 shifts to 0xAF and matches FPKBD_OK. Any
                // other key falls through to normal dispatch.
                long lKey = (long)m.LParam>>16;
                if (lKey == FPKBD_OK)
                {
                    m_kbc.HandleFPOK();
                    return true;
                }
            }
            return false;
        }

        public int _WM_TS_FPRPG { get { return WM_TS_FPRPG; } }
    }
    
}
