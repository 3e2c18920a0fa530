// Stand-in for FPSERVICELib, the front-panel service (a device). It keeps the windows that
// subscribe to it; the device's knob and key messages themselves are posted to those windows
// with the registered message ids (WM_TS_FPRPG, WM_TS_FPKEY) by whoever plays the device.
using System.Collections.Generic;

namespace FPSERVICELib
{
    /// <summary>Which front-panel messages a window subscribes to.</summary>
    public enum FpType
    {
        FPrpgORkey = 3
    }

    public interface IFPcontrol5
    {
        void Subscribe(int hWnd, int type);
    }

    public class FPcontrol : IFPcontrol5
    {
        /// <summary>The subscribed windows, each with the message type it asked for.</summary>
        public static readonly List<KeyValuePair<int, FpType>> Subscribers = new List<KeyValuePair<int, FpType>>();

        public void Subscribe(int hWnd, int type)
        {
            lock (Subscribers)
                Subscribers.Add(new KeyValuePair<int, FpType>(hWnd, (FpType)type));
        }
    }
}
