using System;
using System.Windows;

namespace Agilent.PLTS.DataVisualization
{
    /// <summary>
    /// Keeps the plot window (the plot canvas in pixels), the pan and the state of a lasso drag.
    /// </summary>
    internal class PanZoomCalculator
    {
        /// <summary> Raised when the pan changes, with the new pan. </summary>
        public event EventHandler<PanZoomArgs> PanZoomChanged;

        public PanZoomCalculator(Rect window)
        {
            this.window = window;
        }

        public Rect Window
        {
            get { return window; }
            set { window = value; }
        }

        /// <summary> The pan in X and Y, each a fraction of the plotted range. </summary>
        public Point Pan
        {
            get { return pan; }
            set
            {
                if (pan != value)
                {
                    pan = value;
                    if (PanZoomChanged != null)
                    {
                        PanZoomChanged(this, new PanZoomArgs(pan));
                    }
                }
            }
        }

        /// <summary> True from StartZooming until StopZooming. </summary>
        public bool IsZooming
        {
            get { return isZooming; }
        }

        /// <summary> Where the lasso drag began, in window pixels. </summary>
        public Point ZoomStart
        {
            get { return zoomStart; }
        }

        /// <summary> Where the lasso drag ended, in window pixels. </summary>
        public Point ZoomStop
        {
            get { return zoomStop; }
        }

        public void StartZooming(Point point)
        {
            zoomStart = point;
            zoomStop = point;
            isZooming = true;
        }

        /// <summary>
        /// The end point is held inside the window, so a lasso released beyond the plot zooms to
        /// its visible part only.
        /// </summary>
        public void StopZooming(Point point)
        {
            zoomStop = new Point(Math.Min(Math.Max(point.X, window.Left), window.Right),
                                 Math.Min(Math.Max(point.Y, window.Top), window.Bottom));
            isZooming = false;
        }

        private Rect window;
        private Point pan = new Point(0, 0);
        private bool isZooming;
        private Point zoomStart;
        private Point zoomStop;
    }
}
