using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Agilent.PLTS.DataVisualization
{
    /// <summary>
    /// Brushes, ranges, marker readouts and axis label texts for the chart. A value and its unit
    /// are written "value unit"; an empty unit leaves the value alone.
    /// </summary>
    public static class ChartUtilities
    {
        /// <summary>
        /// A brush that covers half of the area: tiles of the given size, each a 2 x 2 checkerboard
        /// with two cells in the colour and two left clear.
        /// </summary>
        public static Brush CreateHatch50(Color color, Size size)
        {
            double cellWidth = size.Width / 2;
            double cellHeight = size.Height / 2;
            GeometryGroup cells = new GeometryGroup();
            cells.Children.Add(new RectangleGeometry(new Rect(0, 0, cellWidth, cellHeight)));
            cells.Children.Add(new RectangleGeometry(new Rect(cellWidth, cellHeight, cellWidth, cellHeight)));

            DrawingGroup tile = new DrawingGroup();
            // The clear square gives the tile its full size.
            tile.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(size))));
            tile.Children.Add(new GeometryDrawing(new SolidColorBrush(color), null, cells));

            DrawingBrush brush = new DrawingBrush(tile);
            brush.TileMode = TileMode.Tile;
            brush.Viewport = new Rect(size);
            brush.ViewportUnits = BrushMappingMode.Absolute;
            return brush;
        }

        /// <summary>
        /// The range that holds every point of the primitives with X from minX to maxX: X stays
        /// minX..maxX and Y spans those points. The Rect's location is the min corner and its size
        /// the range. With no point there, the Y of all points is used; a flat Y is widened by a
        /// tenth of its value (by 1 at zero) so the range is never empty.
        /// </summary>
        public static Rect GetAutoscalePlotRange(List<ChartPrimitive> primitives, double minX, double maxX)
        {
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            foreach (bool allPoints in new bool[] { false, true })
            {
                foreach (ChartPrimitive primitive in primitives)
                {
                    foreach (Point p in primitive.Points)
                    {
                        if (allPoints || (p.X >= minX && p.X <= maxX))
                        {
                            minY = Math.Min(minY, p.Y);
                            maxY = Math.Max(maxY, p.Y);
                        }
                    }
                }
                if (minY <= maxY)
                    break;
            }

            if (minY > maxY)
            {
                minY = 0;
                maxY = 0;
            }
            if (minY == maxY)
            {
                double margin = (minY == 0) ? 1 : Math.Abs(minY) / 10;
                minY -= margin;
                maxY += margin;
            }
            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }

        /// <summary> A readout value with the given number of decimals, e.g. "1.50 GHz". </summary>
        public static string FormatMarkerReadout(double value, string unit, int digits)
        {
            return string.Format("{0} {1}", value.ToString("F" + digits), unit).TrimEnd();
        }

        /// <summary>
        /// Fills result afresh: for each marker, one entry per trace that has points, holding the
        /// marker's X and the trace's Y there, in the trace colour. Y is read between the two points
        /// around X in a straight line; beyond the trace's ends it is the end point's Y.
        /// </summary>
        public static void CalculateAllMarkerReadout(string xUnit, string yUnit, List<Marker> markers,
            List<ChartPrimitive> primitives, List<MarkerData> result)
        {
            result.Clear();
            foreach (Marker marker in markers)
            {
                // A marker index that was not found gives no entries.
                if (null == marker)
                    continue;

                double x = marker.XPos;
                foreach (ChartPrimitive primitive in primitives)
                {
                    List<Point> points = primitive.Points;
                    if (points.Count == 0)
                        continue;

                    double y;
                    if (x <= points[0].X)
                    {
                        y = points[0].Y;
                    }
                    else if (x >= points[points.Count - 1].X)
                    {
                        y = points[points.Count - 1].Y;
                    }
                    else
                    {
                        int i = 1;
                        while (points[i].X < x)
                            i++;
                        Point before = points[i - 1];
                        Point after = points[i];
                        y = before.Y + (after.Y - before.Y) * (x - before.X) / (after.X - before.X);
                    }

                    result.Add(new MarkerData
                    {
                        MarkerIndex = marker.Index,
                        TraceColor = primitive.Color,
                        XPos = x,
                        YVal = y,
                        XUnit = xUnit,
                        YUnit = yUnit
                    });
                }
            }
        }

        /// <summary> The left X label: the first X and, when shown, the data step, e.g. "0 GHz  Step 0.05 GHz". </summary>
        public static string FormatXAxisBeginningLabelText(double minX, double xStep, string xUnit, bool showStep)
        {
            string text = string.Format("{0} {1}", minX.ToString("G6"), xUnit).TrimEnd();
            if (showStep)
                text += string.Format("  Step {0} {1}", xStep.ToString("G6"), xUnit).TrimEnd();
            return text;
        }

        /// <summary> The centre X label: the width of one division, e.g. "1 GHz/div". </summary>
        public static string FormatXAxisCenterLabelText(double xDelta, string xUnit)
        {
            return string.Format("{0} {1}/div", xDelta.ToString("G6"), xUnit);
        }

        /// <summary> The right X label: the last X, e.g. "10 GHz". </summary>
        public static string FormatXAxisEndLabelText(double maxX, string xUnit)
        {
            return string.Format("{0} {1}", maxX.ToString("G6"), xUnit).TrimEnd();
        }

        /// <summary> A Y gridline label: the value alone. </summary>
        public static string FormatYAxisLabelText(double value)
        {
            return value.ToString("G4");
        }

        /// <summary> The label above the Y axis: the height of one division, e.g. "5 dB/div". </summary>
        public static string FormatYAxisTopLabelText(double yDelta, string yUnit)
        {
            return string.Format("{0} {1}/div", yDelta.ToString("G4"), yUnit);
        }
    }
}
