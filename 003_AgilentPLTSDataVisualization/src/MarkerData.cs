/*
 * Data record for one marker reading on one trace: the marker index, the trace colour, the x
 * position and y value, and the unit text for each. The readout panel groups these records by
 * MarkerIndex.
 */
using System.Windows.Media;

namespace Agilent.PLTS.DataVisualization
{
    public class MarkerData
    {
        public int MarkerIndex
        {
            get;
            set;
        }

        public System.Windows.Media.Color TraceColor
        {
            get;
            set;
        }

        public double XPos
        {
            get;
            set;
        }

        public double YVal
        {
            get;
            set;
        }

        public string XUnit
        {
            get;
            set;
        }

        public string YUnit
        {
            get;
            set;
        }
    }
}
