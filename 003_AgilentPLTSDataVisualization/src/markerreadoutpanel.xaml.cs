/*
 * Rebuilds the marker readout as two parallel stack panels, one for labels and one for values, and
 * adds to both in step so each label row lines up with its value row. For each index from 1 to 9
 * that has entries, it adds a gray "n:X" row whose value comes from the group's first entry. It
 * then adds one "n:Y" row per entry, coloured with that entry's trace colour. Entries with other
 * indexes are not shown.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Agilent.PLTS.DataVisualization
{
    /// <summary>
    /// Interaction logic for MarkerReadoutPanel.xaml
    /// </summary>
    public partial class MarkerReadoutPanel : UserControl
    {
        public MarkerReadoutPanel()
        {
            InitializeComponent();
        }

        public void UpdateMarkerData(List<MarkerData> markerDataList, int markerReadoutDigits)
        {
            // Both panels are cleared so rows from an earlier call don't remain and the two
            // columns start aligned.
            stackPanelIndex.Children.Clear();
            stackPanelValue.Children.Clear();

            List<MarkerData> markerEntries;
            // Two entries for index 2 and one for index 5 give the rows 2:X, 2:Y, 2:Y, 5:X, 5:Y.
            for (int index = 1; index < 10; index++)
            {
                // Indexes with no entries are skipped, so the list FindAll returns is never empty
                // and markerEntries[0] below exists.
                if (markerDataList.Exists(s => s.MarkerIndex == index))
                {
                    // Each marker index corresponds to an X position with one or more Y positions.
                    markerEntries = markerDataList.FindAll(s => s.MarkerIndex == index);

                    // Add index:X
                    string indexString = string.Format("{0}:X", index);
                    AddXIndexDataToPanel(indexString);

                    // Add marker X value.
                    string xValueText = ChartUtilities.FormatMarkerReadout(markerEntries[0].XPos, markerEntries[0].XUnit, markerReadoutDigits);
                    AddValueDataToPanel(xValueText);

                    // Add marker Y values.
                    foreach (MarkerData markerData in markerEntries)
                    {
                        indexString = string.Format("{0}:Y", index);
                        AddYIndexDataToPanel(indexString, markerData.TraceColor);

                        string yValueText = ChartUtilities.FormatMarkerReadout(markerData.YVal, markerData.YUnit, markerReadoutDigits);
                        AddValueDataToPanel(yValueText);
                    }
                }
            }
        }

        /// <summary>
        /// Each text block gets its own brush in the given colour.
        /// </summary>
        private TextBlock CreateTextBlockWithTextAndColor(string text, System.Windows.Media.Color color)
        {
            return new TextBlock
            {
                Text = text,
                Foreground = new SolidColorBrush(color)
            };
        }

        private void AddXIndexDataToPanel(string indexString)
        {
            TextBlock tblkX = CreateTextBlockWithTextAndColor(indexString, Colors.Gray);
            stackPanelIndex.Children.Add(tblkX);
        }

        private void AddYIndexDataToPanel(string indexString, System.Windows.Media.Color color)
        {
            TextBlock tblkY = CreateTextBlockWithTextAndColor(indexString, color);
            stackPanelIndex.Children.Add(tblkY);
        }

        private void AddValueDataToPanel(string valueString)
        {
            TextBlock tblkValue = CreateTextBlockWithTextAndColor(valueString, Colors.Black);
            stackPanelValue.Children.Add(tblkValue);
        }
    }
}
