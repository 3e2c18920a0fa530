/*
 * Calls LxiLanUtilities.LanConfigurationInitialize once at startup; command-line arguments are
 * ignored.
 */
using Agilent.Cdf.Api.Lxi;

namespace LXILanConfigInit
{
    class Program
    {
        static void Main(string[] args)
        {
            LxiLanUtilities.LanConfigurationInitialize();
        }
    }
}
