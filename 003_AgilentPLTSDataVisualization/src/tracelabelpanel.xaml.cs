/*
 * Rebuilds the trace legend with one text block per chart primitive, in list order. Each block
 * shows the primitive's Label in its Color.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Agilent.PLTS.DataVisualization
{
    /// <summary>
    /// Interaction logic for TraceLabelPanel.xaml
    /// </summary>
    public partial class TraceLabelPanel : UserControl
    {
        public TraceLabelPanel()
        {
            InitializeComponent();
        }

        public void UpdateTraceLabels(List<ChartPrimitive> primitiveList)
        {
            // Clearing first means each call replaces the legend rather than adding to it, and an
            // empty list leaves it empty.
            stackPanelTraceLabels.Children.Clear();

            for (int i = 0; i < primitiveList.Count; i++)
            {
                ChartPrimitive primitive = primitiveList[i];
                TextBlock label = CreateTextBlockWithTextAndColor(primitive.Label, primitive.Color);
                stackPanelTraceLabels.Children.Add(label);
            }
        }

        /// <summary>
        /// Each label gets its own brush in the trace's colour.
        /// </summary>
        private TextBlock CreateTextBlockWithTextAndColor(string text, System.Windows.Media.Color color)
        {
            return new TextBlock
            {
                Text = text,
                Foreground = new SolidColorBrush(color)
            };
        }
    }
}
