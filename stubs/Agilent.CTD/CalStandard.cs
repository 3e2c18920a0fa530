// Stand-in for the calibration library's device types: the composite device the engine answers
// with, and the interfaces the bridge's native wrappers implement (no member of them is called).
namespace Agilent.CTD.Calibration
{
    public interface ISimulateECal
    {
    }

    public interface ITestsetInterface
    {
    }

    public class CalStandard
    {
        // A device made of the standards named, each on its port.
        public class CompositeDevice
        {
            public CompositeDevice(string[] names, int[] ports)
            {
                Names = names;
                Ports = ports;
            }

            public string[] Names { get; }

            public int[] Ports { get; }

            public override string ToString()
            {
                string[] parts = new string[Names.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i] = Names[i] + "@" + Ports[i];
                }
                return string.Join("+", parts);
            }
        }
    }
}
