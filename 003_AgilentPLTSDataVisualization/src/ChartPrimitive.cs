using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Agilent.PLTS.DataVisualization
{
    /// <summary>
    /// One trace of the chart. The host adds its (X,Y) points to Points in ascending X order and
    /// sets how the trace is drawn; the chart builds the geometry and reads values from the points.
    /// </summary>
    public class ChartPrimitive
    {
        public List<Point> Points
        {
            get { return points; }
        }

        /// <summary>
        /// The points joined in order, in data units; the chart maps it through its transform. A
        /// filled trace is closed back to its first point, so the fill is the area the points enclose.
        /// </summary>
        public PathGeometry PathGeometry
        {
            get
            {
                PathGeometry geometry = new PathGeometry();
                if (points.Count > 0)
                {
                    PathSegment segment = new PolyLineSegment(points.Skip(1), true);
                    PathFigure figure = new PathFigure(points[0], new PathSegment[] { segment }, filled);
                    figure.IsFilled = filled;
                    geometry.Figures.Add(figure);
                }
                return geometry;
            }
        }

        /// <summary> The X value of each point, in order. </summary>
        public double[] XData
        {
            get { return points.Select(p => p.X).ToArray(); }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary> The name shown in the trace label panel, in the trace colour. </summary>
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public bool Filled
        {
            get { return filled; }
            set { filled = value; }
        }

        public bool Dashed
        {
            get { return dashed; }
            set { dashed = value; }
        }

        public double LineThickness
        {
            get { return lineThickness; }
            set { lineThickness = value; }
        }

        private List<Point> points = new List<Point>();
        private Color color = Colors.Black;
        private string label = "";
        private bool filled;
        private bool dashed;
        private double lineThickness = 1.0;
    }
}
