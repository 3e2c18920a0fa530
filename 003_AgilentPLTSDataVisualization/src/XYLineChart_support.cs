/*
 * Supporting types for an XY line chart: event data for marker moves and pan/zoom, a flag for
 * whether a marker is being dragged, font sizes scaled to the plot area, and a struct holding the
 * initial title, units and axis ranges. The font sizes are recomputed on every read from a scale
 * factor that UpdateFontScale sets.
 */
using System;
using System.Windows;
using System.Collections.Generic;

namespace Agilent.PLTS.DataVisualization
{
    public class MarkerMovedEventArgs : EventArgs
    {
        public int MarkerIndex { get; set; }
        public double XPos { get; set; }
        public List<double> Values { get; set; } // 추가된 값 리스트

        // 기존 생성자
        public MarkerMovedEventArgs(int markerIndex, double xPos)
        {
            MarkerIndex = markerIndex;
            XPos = xPos;
            // Handlers must check Values for null when this constructor was used.
            Values = null; // 기본적으로 null로 설정
        }

        // 추가 값을 받는 새로운 생성자
        public MarkerMovedEventArgs(int markerIndex, double xPos, List<double> values)
        {
            MarkerIndex = markerIndex;
            XPos = xPos;
            Values = values;
        }
    }

    internal class PanZoomArgs : EventArgs
    {
        public readonly Point currentPan;

        public PanZoomArgs(Point currentPan)
        {
            this.currentPan = currentPan;
        }
    }

    public class MarkerMoveHelper
    {
        private bool moving = false;

        public bool Moving
        {
            get { return moving; }
            set
            {
                moving = value;
            }
        }
    }

    public class TextFontManager
    {
        /// <summary>
        /// Each size is its default times fontScale, truncated, and never below 8; at scale 0.25
        /// the title gives 6, raised to 8.
        /// </summary>
        public int TitleFontSize => Math.Max(MIN_FONT_SIZE, (int)(defaultTitleFontSize * fontScale));
        public int LabelFontSize => Math.Max(MIN_FONT_SIZE, (int)(defaultLabelFontSize * fontScale));
        public int MarkerFontSize => Math.Max(MIN_FONT_SIZE, (int)(defaultMarkerFontSize * fontScale));

        private int defaultTitleFontSize = 24;
        private int defaultLabelFontSize = 16;
        private int defaultMarkerFontSize = 18;
        private double fontScale = 1.0;
        private const int MIN_FONT_SIZE = 8;
        private Size defaultPlotAreaSize = new Size(500, 500);

        public void UpdateFontScale(Size actualPlotAreaSize)
        {
            // A zero width or height keeps the previous scale rather than setting a zero scale.
            if (actualPlotAreaSize.Width == 0 || actualPlotAreaSize.Height == 0) return;

            double scaleX = actualPlotAreaSize.Width / defaultPlotAreaSize.Width;
            double scaleY = actualPlotAreaSize.Height / defaultPlotAreaSize.Height;
            // The smaller ratio makes text fit both dimensions; a 1000x400 area gives min(2.0,
            // 0.8) = 0.8, so the label size is 12.
            fontScale = Math.Min(scaleX, scaleY);
        }
    }

    public delegate void MarkerMovedEventHandler(object sender, MarkerMovedEventArgs e);

    public struct XYLineChartInitializeParams
    {
        public string Title;
        public string XUnit;
        public string YUnit;
        public double DefaultXMin;
        public double DefaultXMax;
        public double DefaultYMin;
        public double DefaultYMax;
    }
}
