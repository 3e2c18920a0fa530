/*
 * Dialog that lets the user type a marker's x position. It opens with the current value formatted
 * to the readout digit count, with the text selected. OK closes the dialog with DialogResult true
 * only when the text parses as a double. The caller then reads MarkerXPos.
 */
using System.Windows;
using System.Windows.Controls;

namespace Agilent.PLTS.DataVisualization
{
    /// <summary>
    /// Interaction logic for MarkerSetAtWnd.xaml
    /// </summary>
    public partial class MarkerSetAtWnd : Window
    {
        public MarkerSetAtWnd(double xPos, string xUnit, int markerReadoutDigits)
        {
            InitializeComponent();

            textBlockXUnit.Text = xUnit;
            // With 3 digits the format is "F3", so 1.5 shows as "1.500".
            string format = string.Format("F{0}", markerReadoutDigits);
            textBoxMarkerPos.Text = xPos.ToString(format);
            textBoxMarkerPos.SelectAll();
            textBoxMarkerPos.Focus();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            double x = 0.0;

            // On non-numeric text a message is shown and the dialog stays open.
            if (!double.TryParse(textBoxMarkerPos.Text, out x))
            {
                System.Windows.MessageBox.Show("Input value must be numeric.", "Invalid input", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

        public double MarkerXPos
        {
            // Parses the text again on each read, so reading it before a successful OK can throw
            // on non-numeric text.
            get { return double.Parse(textBoxMarkerPos.Text); }
        }
    }
}
