using System;
using System.Windows;
using System.Windows.Media;
using Agilent.PLTS.DataVisualization;

// A window hosting the XY line chart with two traces and a marker. Drag the marker or a lasso;
// the window title shows where the marker settled and the traces' values there.
static class Program
{
    [STAThread]
    static void Main()
    {
        Application application = new Application();
        XYLineChart chart = new XYLineChart();
        chart.InitializeChart(new XYLineChartInitializeParams
        {
            Title = "Two traces", XUnit = "GHz", YUnit = "dB",
            DefaultXMin = 0, DefaultXMax = 10, DefaultYMin = -60, DefaultYMax = 0
        });

        ChartPrimitive reflection = new ChartPrimitive { Label = "Reflection", Color = Colors.Blue };
        ChartPrimitive transmission = new ChartPrimitive { Label = "Transmission", Color = Colors.Red, Dashed = true };
        for (int i = 0; i <= 200; i++)
        {
            double x = i * 0.05;
            reflection.Points.Add(new Point(x, -30 + 20 * Math.Sin(x)));
            transmission.Points.Add(new Point(x, -3 - 2 * x));
        }
        chart.Primitives.Add(reflection);
        chart.Primitives.Add(transmission);
        chart.Markers.Add(new Marker(1, 5.0));
        // Drawn before the window is shown, so the first layout already has the default range.
        chart.Redraw();

        Window window = new Window { Title = "Example003", Width = 900, Height = 600, Content = chart };
        chart.MarkerMovingStopped += (sender, e) =>
            window.Title = string.Format("M{0} at {1:F2} GHz: {2} dB", e.MarkerIndex, e.XPos, string.Join(", ", e.Values));
        application.Run(window);
    }
}
