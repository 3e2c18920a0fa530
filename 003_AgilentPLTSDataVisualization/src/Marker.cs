/*
 * Holds one chart marker's index, x position and drawing settings (dash style, line thickness,
 * hit-testing). Changing XPos to a different value raises Moved with the marker's index and new
 * position. Setting Index or the drawing settings raises no event.
 */
using System;

namespace Agilent.PLTS.DataVisualization
{
    public class Marker
    {
        //
        // Events
        //
        public event MarkerMovedEventHandler Moved;

        /// <summary>
        /// Assigns the fields directly, so creating a marker never raises Moved.
        /// </summary>
        public Marker(int markerIndex, double x)
        {
            index = markerIndex;
            xPos = x;
        }
        
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public double XPos
        {
            get { return xPos; }
            set
            {
                // Assigning the current value raises nothing. NaN compares unequal to itself, so
                // assigning NaN raises Moved every time.
                if (xPos != value)
                {
                    xPos = value;
                    // Moved is null while nothing is subscribed.
                    if (Moved != null)
                    {
                        Moved(this, new MarkerMovedEventArgs(index, xPos));
                    }
                }
            }
        }

        public string Label
        {
            // Built from the current index on each read, so index 3 gives "M3".
            get { return string.Format("M{0}", index); }
        }

        public bool Dashed
        {
            get { return dashed; }
            set { dashed = value; }
        }

        public bool HitTest
        {
            get { return hitTest; }
            set { hitTest = value; }
        }

        public double LineThickness
        {
            get { return lineThickness; }
            set { lineThickness = value; }
        }
        
        /// <summary>
        /// Defaults: a dashed line one unit thick that takes part in hit-testing.
        /// </summary>
        private double lineThickness = 1.0;
        private bool hitTest = true;
        private bool dashed = true;

        private int index;
        private double xPos;
    }
}
