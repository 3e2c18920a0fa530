namespace Agilent.PLTS.DataVisualization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Globalization;


    /// <summary>
    /// This class provides the ability to plot an ordered set of (X,Y) points.
    /// </summary>
    public partial class XYLineChart : UserControl
    {
        /// <summary> Event to indicate that a marker has moved. </summary>
        public event MarkerMovedEventHandler MarkerMoved;

        /// <summary> Event to indicate that marker has been set to the final position.</summary>
        public event MarkerMovedEventHandler MarkerMovingStopped;
        
        /// <summary> Plot the chart line primitives list </summary>
        private List<ChartPrimitive> primitiveList = new List<ChartPrimitive>();

        /// <summary> Plot the chart markers line primitives list </summary>
        private List<Marker> markerList = new List<Marker>();
        /// <summary>
        /// Keyed by Marker.Index, so indexes must be unique. RenderMarkers overwrites entries on
        /// every measure pass and never removes them.
        /// </summary>
        private Dictionary<int, Path> markerLinePathMap = new Dictionary<int, Path>();
        private Dictionary<int, TextBlock> markerLabelMap = new Dictionary<int, TextBlock>();
        private List<MarkerData> markerDataList = new List<MarkerData>();

        private MatrixTransform shapeTransform = new MatrixTransform();

        private Point minPoint = new Point();
        private Point maxPoint = new Point();
        private Point foldedPan = new Point();

        /// <summary> Lasso rectangle path for zooming.</summary>
        private Path lassoRectanglePath = new Path();
         
        /// <summary> Helper to help moving marker. </summary>
        private MarkerMoveHelper markerMoveHelper = new MarkerMoveHelper();

        /// <summary> Control text front scaling.</summary>
        private TextFontManager textFontManager = new TextFontManager();

        Color gridLineColor = Colors.Silver;
        Color gridLineLabelColor = Colors.Black;


        /// <summary> This parameter controls the Grid Line color. </summary>
        public Color GridLineColor
        {
            // Setting the color does not redraw. It takes effect on the next measure pass.
            get { return gridLineColor; }
            set { gridLineColor = value; }
        }

        /// <summary> This parameter controls the Grid Line Label color </summary>
        public Color GridLineLabelColor
        {
            get { return gridLineLabelColor; }
            set { gridLineLabelColor = value; }
        }

        /// <summary> This function initialize the XYLineChart class </summary>
        public XYLineChart()
        {
            this.InitializeComponent();

            // ActualWidth and ActualHeight are zero until the first layout pass, so the clip and
            // the pan/zoom window start empty. clippedPlotCanvas_SizeChanged later gives them the
            // real size.
            this.chartClip = new PathGeometry();
            this.chartClip.AddGeometry(new RectangleGeometry(new Rect(0, 0, this.clippedPlotCanvas.ActualWidth, this.clippedPlotCanvas.ActualHeight)));
            
            this.panZoomCalculator = new PanZoomCalculator(new Rect(0, 0, this.clippedPlotCanvas.ActualWidth, this.clippedPlotCanvas.ActualHeight));
            this.panZoomCalculator.Window = new Rect(0, 0, this.clippedPlotCanvas.ActualWidth, this.clippedPlotCanvas.ActualHeight);
            this.panZoomCalculator.PanZoomChanged += new EventHandler<PanZoomArgs>(this.panZoomCalculator_PanZoomChanged);

            // Mouse handlers go on the whole control, not just the plot canvas, so a drag or lasso
            // keeps tracking while the pointer is anywhere over the control.
            AttachEventsToCanvas(this);

            this.clippedPlotCanvas.SizeChanged += new SizeChangedEventHandler(this.clippedPlotCanvas_SizeChanged);
        }

        /// <summary>
        /// This function utilizes the initial chart paramters to initialize
        /// the chart control.
        /// </summary>
        /// <param name="initParams"></param>
        public void InitializeChart(XYLineChartInitializeParams initParams)
        {
            // Blank or whitespace values leave the current title or unit unchanged.
            if (!string.IsNullOrWhiteSpace(initParams.Title))
                this.Title = initParams.Title;

            if (!string.IsNullOrWhiteSpace(initParams.XUnit))
                this.XUnit = initParams.XUnit;

            if (!string.IsNullOrWhiteSpace(initParams.YUnit))
                this.YUnit = initParams.YUnit;

            this.DefaultMinPoint = new Point(initParams.DefaultXMin, initParams.DefaultYMin);
            this.DefaultMaxPoint = new Point(initParams.DefaultXMax, initParams.DefaultYMax);
            // Clearing the flag makes the next Redraw apply these defaults.
            this.bMinMaxPointsSetByUser = false;
        }

        /// <summary> Redraw the chart. </summary> 
        public void Redraw()
        {
            this.InvalidateMeasure();	// Tell the framework to clear all cached layout calculations.
            // Resetscale sets bMinMaxPointsSetByUser, so the defaults apply only on the first
            // Redraw after InitializeChart. Later redraws keep any zoom or scale already set.
            if (!this.bMinMaxPointsSetByUser)
            {
                this.Resetscale();
            }   
            this.SetChartTransform(this.clippedPlotCanvas.ActualWidth, this.clippedPlotCanvas.ActualHeight);     
            this.RenderPlotLines(this.clippedPlotCanvas);
            this.UpdateTraceLabels();
            // Markers are rendered before the readout and events, because RedrawMarker looks up
            // the path and label created here by marker index.
            this.RenderMarkers(this.markerPlotCanvas);
            this.UpdateMarkerReadout();
            this.AttachMarkerEvents();
        }

        /// <summary> Make the chart autoscale. </summary>  
        public void Autoscale()
        {
            // With no traces the range is left unchanged.
            if (this.primitiveList.Count == 0)
                return;

            double minX = this.minPoint.X;

            double maxX = this.maxPoint.X;

            // The current X range is passed so the autoscale range is computed from it.
            Rect newRange = ChartUtilities.GetAutoscalePlotRange(this.primitiveList, minX, maxX);

            this.minPoint = newRange.Location;
            // The returned Rect gives the min corner and the size, so max is min offset by width
            // and height.
            this.maxPoint = minPoint; this.maxPoint.Offset(newRange.Width, newRange.Height);

            this.ResizePlot();
        }

        /// <summary> Reset the chart scale to Defaults. </summary>
        public void Resetscale()
        {
            this.minPoint = this.DefaultMinPoint;
            this.maxPoint = this.DefaultMaxPoint;            
            this.ResizePlot();
            this.bMinMaxPointsSetByUser = true;
        }

        /// <summary> Set the chart scale to provided points. </summary>
        /// <param name="min">  
        /// A point at which to set the mininum plot values. </param>
        /// <param name="max">  
        /// A point at which to  set the maxinum plot values. </param>
        public void SetScale(Point min, Point max)
        {
            this.minPoint = min;
            this.maxPoint = max;
            this.ResizePlot();
            this.bMinMaxPointsSetByUser = true;
        }

        /// <summary> Reset the component plot X-Axis scale to specific values. </summary>
        /// <param name="minX"> Minimum X value used for setting X scaling. </param>
        /// <param name="maxX"> Maximum X value used for setting X scaling. </param>
        public void SetScale_X(double minX, double maxX)
        {
            // Keeps the current Y limits. Like SetScale, it marks the range as set, so Redraw will
            // not reset it.
            Point min = new Point(minX, this.minPoint.Y);
            Point max = new Point(maxX, this.maxPoint.Y);
            this.SetScale(min, max);
        }

        /// <summary> Reset the component plot Y-Axis scale to specific values. </summary>
        /// <param name="minY"> Minimum Y value used for setting Y scaling. </param>
        /// <param name="maxY"> Maximum Y value used for setting Y scaling. </param>
        public void SetScale_Y(double minY, double maxY)
        {
            // Keeps the current X limits. Like SetScale, it marks the range as set.
            Point min = new Point(this.minPoint.X, minY);
            Point max = new Point(this.maxPoint.X, maxY);
            this.SetScale(min, max);
        }
                
        /// <summary> Collapse Trace label and Marker readout display region. </summary>
        public void CollapseTraceLabelAndMarkerReadoutRegion()
        {
            this.gridTraceLabelAndMarkerReadout.Visibility = Visibility.Collapsed;
            // With no column definitions the grid has one implicit column, so the plot takes the
            // full width and the collapsed region takes no space.
            this.gridRoot.ColumnDefinitions.Clear();
        }

        protected void ResizeAllFonts()
        {
            // Font sizes follow the plot canvas size. Existing text is resized here, and text
            // created later picks up the current sizes.
            textFontManager.UpdateFontScale(new Size(clippedPlotCanvas.ActualWidth, clippedPlotCanvas.ActualHeight));
            titleBox.FontSize = textFontManager.TitleFontSize;
            foreach ( var item in textCanvas.Children)
            {
                if (item is TextBlock)
                {
                    TextBlock textValue = item as TextBlock;
                    textValue.FontSize = textFontManager.LabelFontSize;
                }
            }
            this.traceLabelPanel.FontSize = textFontManager.LabelFontSize;
            foreach (var item in markerLabelMap.Values)
            {
                if(null != item)
                {
                    item.FontSize = textFontManager.MarkerFontSize;
                }
            }
            this.markerReadoutCtrl.FontSize = textFontManager.LabelFontSize;
        }

        /// <summary> Resize the plot </summary>
        protected void ResizePlot()
        {
            this.SetChartTransform(this.clippedPlotCanvas.ActualWidth, this.clippedPlotCanvas.ActualHeight);
            this.ResizeAllFonts();
            // InvalidateMeasure leads to MeasureOverride, which rebuilds gridlines, axis labels
            // and markers for the new range. Plot lines follow through the shared transform.
            this.InvalidateMeasure();	// Tell the framework to clear all cached layout calculations.
        }

        /// <summary> Scale to transfrom for chart. </summary>
        /// <param name="width"> X scaling. </param>
        /// <param name="height"> Y scaling </param>
        protected void SetChartTransform(double width, double height)
        {
            // calculate horizontal and vertical scaling factors
            Rect originalminmaxXY = new Rect(this.minPoint, this.maxPoint);
            // Pan, a fraction of the range, is folded into minPoint and maxPoint, so afterwards
            // they hold the shown range while its width and height stay the same. E.g. X 0..100
            // with Pan.X 0.1 becomes -10..90. Only the pan not folded in yet is applied, so later
            // calls keep the range where it is.
            this.minPoint.Offset(-originalminmaxXY.Width * (this.panZoomCalculator.Pan.X - this.foldedPan.X), 
                                      originalminmaxXY.Height * (this.panZoomCalculator.Pan.Y - this.foldedPan.Y));
            this.foldedPan = this.panZoomCalculator.Pan;
            this.maxPoint = this.minPoint;
            this.maxPoint.Offset(originalminmaxXY.Width, originalminmaxXY.Height);

            Point scaleFactors = new Point();
            // The scale maps the data range onto the canvas, with minPoint at (0,0) and maxPoint
            // at (width, height). E.g. 500 px over X 0..100 gives 5 px per unit, so X 20 draws at
            // 100 px. A zero range width or height gives an infinite scale.
            scaleFactors.X = width / originalminmaxXY.Width;
            scaleFactors.Y = height / originalminmaxXY.Height;

            // update the transform matrix to offset and scale the source values to the chart coordinates
            Matrix m = Matrix.Identity;
            m.Translate(-this.minPoint.X, -this.minPoint.Y);
            m.Scale(scaleFactors.X, scaleFactors.Y);
            // shapeTransform is one shared MatrixTransform used by every plot and marker-line
            // geometry, so replacing its Matrix here moves all of them at once without rebuilding
            // any path.
            this.shapeTransform.Matrix = m;
        }

        /// <summary> Render plot lines to the canvas. </summary>
        /// <param name="canvas"> Plot to canvas to render. </param>
        protected void RenderPlotLines(Canvas canvas)
        {
            // clear the chart canvas to redraw the new plot
            canvas.Children.Clear();

            foreach (ChartPrimitive chartPrimitive in this.primitiveList)
            {                
                // Primitives without points draw nothing.
                if (chartPrimitive.Points.Count > 0)
                {
                    Path path = new Path();

                    // chart geometry - transformed to chart coordinates
                    PathGeometry pathGeometry = new PathGeometry();
                    pathGeometry.Transform = this.shapeTransform;

                    // Filled primitives get a fill and no stroke, with a hatch brush when dashed.
                    // Others get a stroke, dashed 2 on, 2 off when Dashed.
                    if (chartPrimitive.Filled)
                    {
                        pathGeometry.AddGeometry(chartPrimitive.PathGeometry);
                        path.Stroke = null;

                        if (chartPrimitive.Dashed)
                        {
                            path.Fill = ChartUtilities.CreateHatch50(chartPrimitive.Color, new Size(2.0, 2.0));
                        }
                        else
                        {
                            path.Fill = new SolidColorBrush(chartPrimitive.Color);
                        }
                    }
                    else
                    {
                        pathGeometry.AddGeometry(chartPrimitive.PathGeometry);
                        path.Stroke = new SolidColorBrush(chartPrimitive.Color);
                        path.StrokeThickness = chartPrimitive.LineThickness;
                        path.Fill = null;
                        if (chartPrimitive.Dashed)
                        {
                            path.StrokeDashArray = new DoubleCollection(new double[] { 2.0, 2.0 });
                        }
                    }
                    path.Data = pathGeometry;
                    path.Clip = this.chartClip;

                    // render shape
                    canvas.Children.Add(path);
                }
            }
        }

        protected void UpdateTraceLabels()
        {
            this.traceLabelPanel.UpdateTraceLabels(this.primitiveList);
        }

        Geometry CreateMarkerLineGeometry(Marker marker)
        {
            LineGeometry line = new LineGeometry();
            // The line spans minPoint.Y to maxPoint.Y in data units, so after the transform it
            // covers the full plot height.
            line.StartPoint = new Point(marker.XPos, this.minPoint.Y);
            line.EndPoint = new Point(marker.XPos, this.maxPoint.Y);
            line.Transform = this.shapeTransform;

            return line;
        }

        Geometry CreateMarkerLabelGeometry(Marker marker)
        {
            Point markerPoint = new Point(marker.XPos, 0);
            Point transformedMarkerPoint = this.shapeTransform.Transform(markerPoint);

            FormattedText labelText = new FormattedText(marker.Label,
                                                        CultureInfo.CurrentCulture,
                                                        FlowDirection.LeftToRight,
                                                        new Typeface("Arial"),
                                                        14,
                                                        System.Windows.Media.Brushes.Black);
            Geometry labelGeometry = labelText.BuildGeometry(new Point(transformedMarkerPoint.X - 10, 0));            

            return labelGeometry;
        }

        /// <summary> Render markers to the canvas. </summary>
        /// <param name="canvas"> Canvas for rendering. </param>
        protected void RenderMarkers(Canvas canvas)
        {
            // clear the chart canvas to redraw the new plot
            canvas.Children.Clear();

            foreach (Marker marker in this.markerList)
            {
                // Path marker
                Path path = new Path();
                path.Stroke = new SolidColorBrush(Colors.Black);
                path.StrokeDashArray = new DoubleCollection(new double[] { 2.0, 2.0 });
                path.Data = CreateMarkerLineGeometry(marker);
                path.Clip = this.chartClip;
                canvas.Children.Add(path);
                this.markerLinePathMap[marker.Index] = path;

                // Marker label
                Point markerPoint = new Point(marker.XPos, 0);
                Point transformedMarkerPoint = this.shapeTransform.Transform(markerPoint);
                TextBlock label = new TextBlock();
                label.FontWeight = FontWeights.Black;
                label.FontSize = textFontManager.MarkerFontSize;


                label.Text = marker.Label;
                // The label is shifted left by 0.7 of its font size to sit over the line. E.g. a
                // font size of 14 shifts it 9.8 px.
                double offsetMarkerLabel = label.FontSize * 0.7;
                label.SetValue(Canvas.LeftProperty, transformedMarkerPoint.X - offsetMarkerLabel);
                label.SetValue(Canvas.TopProperty, 0.0);
                canvas.Children.Add(label);
                this.markerLabelMap[marker.Index] = label;

                // Markers outside the X range are hidden rather than skipped, so the maps keep an
                // entry for every marker index.
                if ((marker.XPos < this.minPoint.X) || (marker.XPos > this.maxPoint.X))
                {
                    path.Visibility = Visibility.Hidden;
                    label.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary> Attach marker events to the markerlist. </summary>
        protected void AttachMarkerEvents()
        {
            foreach (Marker marker in this.markerList)
            {
                // Each Redraw attaches again, so the handler is removed first to be attached once.
                marker.Moved -= new MarkerMovedEventHandler(this.marker_Moved);
                marker.Moved += new MarkerMovedEventHandler(this.marker_Moved);
            }
        }

        void RedrawMarker(int markerIndex)
        {
            Marker marker = markerList.Find(s => s.Index == markerIndex);
            if (null == marker)
                return;

            // RenderMarkers must have run since this marker was added. The maps are keyed by
            // Marker.Index, and a missing key throws KeyNotFoundException.
            Path path = this.markerLinePathMap[markerIndex];
            path.Data = CreateMarkerLineGeometry(marker);

            TextBlock label = this.markerLabelMap[markerIndex];

            // Marker label
            Point markerPoint = new Point(marker.XPos, 0);
            Point transformedMarkerPoint = this.shapeTransform.Transform(markerPoint);
            double offsetMarkerLabel = label.FontSize * 0.7;
            label.SetValue(Canvas.LeftProperty, transformedMarkerPoint.X - offsetMarkerLabel);
            label.SetValue(Canvas.TopProperty, 0.0);

            if ((marker.XPos < this.minPoint.X) || (marker.XPos > this.maxPoint.X))
            {
                path.Visibility = Visibility.Hidden;
                label.Visibility = Visibility.Hidden;
            }
            else
            {
                // Visibility is restored explicitly because an earlier call may have hidden the
                // marker.
                path.Visibility = Visibility.Visible;
                label.Visibility = Visibility.Visible;
            }
        }
        /// <summary> Handles external marker movement. </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> The event arguements for marker movement. </param>
        private void marker_Moved(object sender, MarkerMovedEventArgs e)
        {
            this.RedrawMarker(e.MarkerIndex);
            this.UpdateMarkerReadout();

            // Throw to upper level.
            if (null != this.MarkerMoved)
            {
                // The readout is computed only when a handler is attached.
                List<double> readout = this.GetMarkerReadout(e.MarkerIndex);
                MarkerMovedEventArgs args = new MarkerMovedEventArgs(e.MarkerIndex, e.XPos, readout);
                this.MarkerMoved(this, args);
            }
        }

        /// <summary> Update the marker readout panel region. </summary>  
        protected void UpdateMarkerReadout()
        {
            ChartUtilities.CalculateAllMarkerReadout(this.XUnit, this.YUnit, this.markerList, this.primitiveList, this.markerDataList);
            this.markerReadoutCtrl.UpdateMarkerData(this.markerDataList, this.markerReadoutDigits);
        }

        /// <summary> Measure the draw layout area. </summary>
        /// <param name="constraint">  Layout area need to be drawn. </param>
        /// <returns> Measured area. </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Uses the text canvas size from the previous layout pass. Gridlines and labels are
            // rebuilt on every measure.
            this.DrawGridlinesAndLabels(this.textCanvas,
                new Size(this.textCanvas.ActualWidth, this.textCanvas.ActualHeight),
                this.minPoint,
                this.maxPoint);

            // Marker visuals are recreated on every measure, replacing the entries in
            // markerLinePathMap and markerLabelMap.
            this.RenderMarkers(this.markerPlotCanvas);
            return base.MeasureOverride(constraint);
        }

        /// <summary> Draw X/Y axis labels and gridlines. </summary>
        /// <param name="textCanvas"> Drawing canvas. </param>
        /// <param name="size"> Scaling factor. </param>
        /// <param name="minXY"> X/Y Min value. </param>
        /// <param name="maxXY"> X/Y Max value. </param>
        protected void DrawGridlinesAndLabels(Canvas textCanvas, Size size, Point minXY, Point maxXY)
        {
            textCanvas.Children.Clear();
            double minX = minXY.X;
            double maxX = maxXY.X;
            // Grid counts must be positive, since the span is split evenly among them. E.g. Y
            // -50..0 with 10 grids gives y_Delta 5 and labels -50, -45, ... 0.
            double x_Delta = (maxX - minX) / this.NumberOfVerticalGrids;
            double minY = minXY.Y;
            double maxY = maxXY.Y;
            double y_Delta = (maxY - minY) / this.NumberOfHorizontalGrids;
            Brush GridLineBrush = new SolidColorBrush(this.gridLineColor);
            Brush AxisTextForegroundBrush = new SolidColorBrush(this.gridLineLabelColor);

            // Draw the vertical grid lines to establish the Horizontal dimension
            double verticalGridStepSize = size.Width / this.NumberOfVerticalGrids;
            // All gridlines share one figure. Each line is an unstroked move to its start followed
            // by a stroked segment. E.g. width 500 with 10 grids draws 11 lines 50 px apart, both
            // edges included.
            var gridLinesFigure = new PathFigure();

            for (int i = 0; i <= this.NumberOfVerticalGrids; i++)
            {
                double ithOffset = i * verticalGridStepSize;
                Point from = new Point(ithOffset, size.Height);
                Point to = new Point(ithOffset, 0);
                gridLinesFigure.Segments.Add(new LineSegment(from, false));
                gridLinesFigure.Segments.Add(new LineSegment(to, true));
            }

            // Draw the X Axis Labels - start/center/end
            TextBlock textValue = new TextBlock();
            textValue.FontSize = textFontManager.LabelFontSize;

            double x_Step = 0;
            if (primitiveList.Count > 0 && primitiveList[0].Points.Count > 1)
            { 
                ChartPrimitive primitive = primitiveList[0];
                double[] xData = primitive.XData;
                // The X step comes from the first primitive's first two X values; with fewer
                // points it stays 0.
                x_Step = xData[1] - xData[0];
            }

            textValue.Text = ChartUtilities.FormatXAxisBeginningLabelText(minX, x_Step, this.XUnit, this.ShowXDataStep);
            textValue.Foreground = AxisTextForegroundBrush;
            // calculating the actual size
            textValue.Measure(size);
            double offset = textValue.FontSize * 0.5;
            textValue.SetValue(Canvas.LeftProperty, 0.0);
            textValue.SetValue(Canvas.TopProperty, size.Height + offset);
            textCanvas.Children.Add(textValue);

            textValue = new TextBlock();
            textValue.FontSize = textFontManager.LabelFontSize;
            // The center label shows the per-division width x_Delta, not the center X value.
            textValue.Text = ChartUtilities.FormatXAxisCenterLabelText(x_Delta, this.XUnit);
            textValue.Foreground = AxisTextForegroundBrush;
            textValue.Measure(size);
            textValue.SetValue(Canvas.LeftProperty, size.Width / 2 - textValue.DesiredSize.Width/2 );
            textValue.SetValue(Canvas.TopProperty, size.Height + offset);
            textCanvas.Children.Add(textValue);

            textValue = new TextBlock();
            textValue.FontSize = textFontManager.LabelFontSize;
            textValue.Text = ChartUtilities.FormatXAxisEndLabelText(maxX, this.XUnit);
            textValue.Foreground = AxisTextForegroundBrush;
            textValue.Measure(size);
            textValue.SetValue(Canvas.LeftProperty, size.Width - textValue.DesiredSize.Width);
            textValue.SetValue(Canvas.TopProperty, size.Height + offset);
            textCanvas.Children.Add(textValue);

            double horizontalGridStepSize = size.Height / this.NumberOfHorizontalGrids;

            // Draw the horizontal grid lines to establish the Vertical dimension
            for (int i = 0; i <= this.NumberOfHorizontalGrids; i++)
            {
                double ithOffset = i * horizontalGridStepSize;
                Point from = new Point(0, ithOffset);
                Point to = new Point(size.Width, ithOffset);
                gridLinesFigure.Segments.Add(new LineSegment(from, false));
                gridLinesFigure.Segments.Add(new LineSegment(to, true));
                double value = minY + i * y_Delta;
                textValue = new TextBlock { FontSize = textFontManager.LabelFontSize };
                textValue.Text = ChartUtilities.FormatYAxisLabelText(value);
                textValue.Foreground = AxisTextForegroundBrush;
                textValue.Measure(size);
                // Y labels sit left of the canvas at a negative Left. They stay visible because
                // the text canvas does not clip and the plot grid's left margin leaves room.
                textValue.SetValue(Canvas.LeftProperty, 0 - textValue.DesiredSize.Width - (offset*2.0));
                // i = 0 sits at the bottom edge, so labels rise from minY at the bottom to maxY at
                // the top.
                textValue.SetValue(Canvas.TopProperty, size.Height - ithOffset);
                textCanvas.Children.Add(textValue);
            }

            // Draw the Y Axis Labels - End value and Y Unit
            textValue = new TextBlock();
            textValue.FontSize = textFontManager.LabelFontSize;
            // The top Y label shows the per-division height y_Delta together with the unit.
            textValue.Text = ChartUtilities.FormatYAxisTopLabelText(y_Delta, this.YUnit);
            textValue.Foreground = AxisTextForegroundBrush;
            textValue.Measure(size);
            textValue.SetValue(Canvas.LeftProperty, 0 - textValue.DesiredSize.Width/2.0 );
            textValue.SetValue(Canvas.TopProperty, 0 - textValue.DesiredSize.Height - offset);
            textCanvas.Children.Add(textValue);

            // establish the path geometry for gridlines
            Path gridLinesPath = new Path();
            gridLinesPath.Stroke = GridLineBrush;
            PathGeometry gridLinesGeometry = new PathGeometry(new PathFigure[] { gridLinesFigure });
            // The inverse cancels any RenderTransform on the text canvas, so gridlines stay in
            // canvas pixels.
            gridLinesGeometry.Transform = textCanvas.RenderTransform.Inverse as Transform;
            gridLinesPath.Data = gridLinesGeometry;
            textCanvas.Children.Add(gridLinesPath);
        }

        /// <summary> This parameter is the title for demo control. </summary>
        public string Title
        {
            get
            {
                return titleBox.Text;
            }
            set
            {
                this.titleBox.Text = value;
            }
        }

        /// <summary> Plot the chart line primitives list </summary>
        public List<ChartPrimitive> Primitives
        {
            get
            {
                return this.primitiveList;
            }
        }

        /// <summary> Plot the chart markers line primitives list </summary>
        public List<Marker> Markers
        {
            get
            {
                return this.markerList;
            }
        }

        /// <summary> This parameter defines X-Axis unit for demo control. </summary>
        public string XUnit { get; set; }

        /// <summary> This parameter defines Y-Axis unit for demo control. </summary>
        public string YUnit { get; set; }

        /// <summary> This property indicates the default MIN point. </summary>
        public Point DefaultMinPoint { get; set; }

        /// <summary> This property indicates the default MAX point. </summary>
        public Point DefaultMaxPoint { get; set; }

        private bool bMinMaxPointsSetByUser;

        private PathGeometry chartClip;

        private PanZoomCalculator panZoomCalculator;

        private int markerReadoutDigits = 2;
        /// <summary> This property indicates the number of digits in marker readout. </summary>
        public int MarkerReadoutDigits 
        { 
            get {return this.markerReadoutDigits;}
            // Used by the next UpdateMarkerReadout and by the Marker Set At dialog.
            set { this.markerReadoutDigits = value;} 
        }

        bool showXDataStep = true;
        /// <summary> This property indicates whether X-Axis STEP should be displayed or not. </summary>
        public bool ShowXDataStep 
        { 
            get { return this.showXDataStep; } 
            set { this.showXDataStep = value; } 
        }

        private int numberOfHorizontalGrids = 10;
        /// <summary> This property indicates the number of horizontal grids lines. Default 10. </summary>
        public int NumberOfHorizontalGrids
        {
            // The new count takes effect on the next measure pass.
            get { return numberOfHorizontalGrids; }
            set { numberOfHorizontalGrids = value; }
        }

        private int numberOfVerticalGrids = 10;
        /// <summary> This property indicates the number of vertical grids lines. Default 10. </summary>
        public int NumberOfVerticalGrids
        {
            get { return numberOfVerticalGrids; }
            set { numberOfVerticalGrids = value; }
        }

        /// <summary>
        /// This function handles the plot canvas size change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void clippedPlotCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The clip is cleared and refilled in place rather than replaced, because every plot
            // path, marker line and the lasso hold this same instance as their Clip.
            this.chartClip.Clear();
            this.chartClip.AddGeometry(new RectangleGeometry(new Rect(0, 0, this.clippedPlotCanvas.ActualWidth, this.clippedPlotCanvas.ActualHeight)));
            this.panZoomCalculator.Window = new Rect(0, 0, this.clippedPlotCanvas.ActualWidth, this.clippedPlotCanvas.ActualHeight);

            this.ResizePlot();
        }

        protected void AttachEventsToCanvas(UIElement eventCanvas)
        {
            eventCanvas.MouseMove += new MouseEventHandler(this.canvas_MouseMove);
            eventCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(this.canvas_MouseLeftButtonDown);
            eventCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(this.eventCanvas_MouseLeftButtonUp);
        }

        /// <summary> Handles left mouse button down event, starting marker moving or zooming. </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> The event arguements for mouse activity. </param>
        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point eventPoint = e.GetPosition(this.clippedPlotCanvas);
            // Clicks outside the plot area are left unhandled so they reach other handlers. This
            // matters because the handler also sees clicks on the label and readout panels.
            if ((eventPoint.X < 0) || (eventPoint.Y < 0) ||
                (eventPoint.X > this.clippedPlotCanvas.ActualWidth) || (eventPoint.Y > this.clippedPlotCanvas.ActualHeight))
            {
                e.Handled = false;
                return;
            }

            // Set Moving flag if hitting marker.
            HitTestParameters hitParams = new PointHitTestParameters(eventPoint);
            // The hit test runs before the zoom check because MarkerHitTestResult may set Moving. A
            // lasso starts only when no marker was grabbed.
            VisualTreeHelper.HitTest(this, null, MarkerHitTestResult, hitParams);

            if (!this.markerMoveHelper.Moving && !this.panZoomCalculator.IsZooming)
            {
                this.panZoomCalculator.StartZooming(eventPoint);
            }
        }

        /// <summary> Get markerreadout of specified marker. </summary>
        /// <param name="markerIndex"> Index of specified marker. </param>
        /// <returns> Marker readout list. </returns>
        public List<double> GetMarkerReadout(int markerIndex)
        {
            Marker marker = markerList.Find(s => s.Index == markerIndex);

            List<MarkerData> specifiedMarkerDataList = new List<MarkerData>();
            // The readout goes into a fresh list, so the shared markerDataList shown in the
            // readout panel is untouched. One Y value is returned per MarkerData produced.
            ChartUtilities.CalculateAllMarkerReadout(this.XUnit, this.YUnit, new List<Marker>() { marker }, 
                this.primitiveList, specifiedMarkerDataList);
            List<double> readout = new List<double>();
            foreach (MarkerData markerData in specifiedMarkerDataList)
            {
                readout.Add(markerData.YVal);
            }
            return readout;
        }

        /// <summary> Handles mouse move event, moving the marker. </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> The event arguements for mouse activity. </param>
        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // moving marker
            if (this.markerMoveHelper.Moving)
            {
                if (null == this.activeMarker)
                    return;

                Point eventPoint = e.GetPosition(this.markerPlotCanvas);
                eventPoint = this.shapeTransform.Inverse.Transform(eventPoint);
                // The pointer is mapped to data units and clamped to the visible X range, so a
                // dragged marker stops at the plot edge.
                if (eventPoint.X < this.minPoint.X)
                {
                    this.activeMarker.XPos = this.minPoint.X;
                    return;
                }

                if (eventPoint.X > this.maxPoint.X)
                {
                    this.activeMarker.XPos = this.maxPoint.X;
                    return;
                }

                this.activeMarker.XPos = eventPoint.X;
                return;
            }

            // zooming
            if (this.panZoomCalculator.IsZooming)
            {
                this.Cursor = Cursors.Cross;

                this.lassoRectanglePath.Stroke = new SolidColorBrush(Colors.Black);
                this.lassoRectanglePath.StrokeDashArray = new DoubleCollection(new double[] { 2.0, 2.0 });

                RectangleGeometry rectangleGeometry = new RectangleGeometry();
                rectangleGeometry.Rect = new Rect(this.panZoomCalculator.ZoomStart, e.GetPosition(this.clippedPlotCanvas));

                this.lassoRectanglePath.Data = rectangleGeometry;
                this.lassoRectanglePath.Clip = this.chartClip;

                // establish the bounding rectangle for zooming, and add the rectangle
                if (!this.clippedPlotCanvas.Children.Contains(this.lassoRectanglePath))
                {
                    this.clippedPlotCanvas.Children.Add(this.lassoRectanglePath);
                }
            }
        }

        /// <summary> Handles left mouse button up event, finish zooming. </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> The event arguements for mouse activity. </param>
        private void eventCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reset moving flag.
            if (this.markerMoveHelper.Moving)
            {
                // Clearing Moving ends the drag. MarkerMovingStopped then reports the settled
                // position.
                this.markerMoveHelper.Moving = false;
                this.Cursor = Cursors.Arrow;

                // Throw to upper level.
                if (null != this.MarkerMovingStopped)
                {
                    List<double> readout = this.GetMarkerReadout(this.activeMarker.Index);
                    MarkerMovedEventArgs args = new MarkerMovedEventArgs(this.activeMarker.Index, this.activeMarker.XPos, readout);
                    this.MarkerMovingStopped(this, args);
                }
            }
            // zooming
            else
            {
                if (this.panZoomCalculator.IsZooming)
                {
                    this.panZoomCalculator.StopZooming(e.GetPosition(this.clippedPlotCanvas));

                    // remove the bouding rectangle for zooming.
                    this.clippedPlotCanvas.Children.Remove(this.lassoRectanglePath);

                    this.Cursor = Cursors.Arrow;

                    // A drag under 5 px in either direction is treated as a click and leaves the
                    // range unchanged. The check comes after StopZooming and after the lasso is
                    // removed, so both still happen for a click.
                    if (Math.Abs(this.panZoomCalculator.ZoomStop.X - this.panZoomCalculator.ZoomStart.X) < 5
                        || Math.Abs(this.panZoomCalculator.ZoomStop.Y - this.panZoomCalculator.ZoomStart.Y) < 5)
                    {
                        return;
                    }

                    // Corners are taken per component, so the drag direction does not matter. They
                    // are then mapped back to data units through the current transform. E.g. at 5
                    // px per unit from X 0, a drag from 100 px to 50 px gives X 10..20.
                    this.minPoint.X = Math.Min(this.panZoomCalculator.ZoomStart.X, this.panZoomCalculator.ZoomStop.X);
                    this.minPoint.Y = Math.Min(this.panZoomCalculator.ZoomStart.Y, this.panZoomCalculator.ZoomStop.Y);
                    this.minPoint = this.shapeTransform.Inverse.Transform(this.minPoint);

                    this.maxPoint.X = Math.Max(this.panZoomCalculator.ZoomStart.X, this.panZoomCalculator.ZoomStop.X);
                    this.maxPoint.Y = Math.Max(this.panZoomCalculator.ZoomStart.Y, this.panZoomCalculator.ZoomStop.Y);
                    this.maxPoint = this.shapeTransform.Inverse.Transform(this.maxPoint);

                    this.ResizePlot();
                }
            }

        }

        /// <summary> This property indicates locking all markers or not. </summary>
        public bool LockAllMarkers
        {
            get;
            set;
        }

        /// <summary> Active marker. </summary>
        Marker activeMarker;

        /// <summary> Overrideable hit testing callback.</summary>
        /// <param name="result"> Output hit[ test results. </param>
        /// <returns> Hit test behavior. </returns>
        private HitTestResultBehavior MarkerHitTestResult(HitTestResult result)
        {
            // Only hit markers when marker is NOT locked.
            if (result.VisualHit is Path && !this.LockAllMarkers)
            {
                Path path = result.VisualHit as Path;
                if (this.markerLinePathMap.Values.Contains(path))
                {
                    this.markerMoveHelper.Moving = true;
                    this.Cursor = Cursors.Hand;
                    return HitTestResultBehavior.Stop;
                }
            }

            return HitTestResultBehavior.Continue;
        }

        /// <summary> Overriding Hit test core function, look for marker. </summary>
        /// <param name="hitTestParameters"> Parameters for hit test. </param>
        /// <returns> Result of hit test. </returns>
        protected override System.Windows.Media.HitTestResult HitTestCore(System.Windows.Media.PointHitTestParameters hitTestParameters)
        {
            // Any point within 10 px horizontally of a marker counts as a hit on that marker's
            // line path, so the thin dashed line can be grabbed anywhere along its height. The
            // first marker in list order wins. activeMarker is set here as a side effect, stays
            // set after the drag, and is reused by Marker Set At.
            Point p = hitTestParameters.HitPoint;

            foreach (Marker marker in markerList)
            {
                Point markerPoint = new Point(marker.XPos, 0);
                Point transformedMarkerPoint = this.shapeTransform.Transform(markerPoint);
                if (Math.Abs(p.X - transformedMarkerPoint.X) <= 10)
                {
                    this.activeMarker = marker;
                    return new PointHitTestResult(this.markerLinePathMap[marker.Index], p);
                }
            }

            return new PointHitTestResult(this, p);
        }

        /// <summary> Handles pan zoom change. </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> The event arguements for mouse activity. </param>
        private void panZoomCalculator_PanZoomChanged(object sender, PanZoomArgs e)
        {
            this.ResizePlot();
        }

        /// <summary> Handles Autoscale menu item click to autoscale plot. </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> The event arguements for mouse activity. </param>
        private void MenuItemAutoscale_Click(object sender, RoutedEventArgs e)
        {
            this.Autoscale();
        }

        /// <summary> Handles Reset scale menu item click to reset plot scale. </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> The event arguements for mouse activity. </param>
        private void MenuItemResetscale_Click(object sender, RoutedEventArgs e)
        {
            this.Resetscale();
        }
       
        /// <summary> Decide can execute marker set at or not. </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> The event arguement for mouse activity. </param>
        private void CommandMarkerSetAt_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.markerList.Count > 0;
        }

        /// <summary> Handles marker set at event. </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> The event arguement for mouse activity. </param>
        private void CommandMarkerSetAt_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // CanExecute guarantees at least one marker, so the last marker is used when none has
            // been picked.
            if (null == this.activeMarker)
                this.activeMarker = this.markerList[this.markerList.Count - 1];

            MarkerSetAtWnd setAtWnd = new MarkerSetAtWnd(this.activeMarker.XPos, this.XUnit, this.markerReadoutDigits);
            bool? dialogResult = setAtWnd.ShowDialog();

            if (dialogResult == true && dialogResult.HasValue)
            {
                // Restrict XPos in MIN/MAX.
                double xPos = setAtWnd.MarkerXPos;
                // The dialog value is clamped to the default X range, not the zoomed range as a
                // drag is. A marker can therefore land outside the visible window, where it is
                // drawn hidden.
                if (xPos < this.DefaultMinPoint.X)
                {
                    this.activeMarker.XPos = this.DefaultMinPoint.X;
                }
                else if (xPos > this.DefaultMaxPoint.X)
                {
                    this.activeMarker.XPos = this.DefaultMaxPoint.X;
                }
                else
                {
                    this.activeMarker.XPos = xPos;
                }

                // Throw to upper level.
                if (null != this.MarkerMovingStopped)
                {
                    List<double> readout = this.GetMarkerReadout(this.activeMarker.Index);
                    MarkerMovedEventArgs args = new MarkerMovedEventArgs(this.activeMarker.Index, this.activeMarker.XPos, readout);
                    this.MarkerMovingStopped(this, args);
                }
            }
        }
    }
}
