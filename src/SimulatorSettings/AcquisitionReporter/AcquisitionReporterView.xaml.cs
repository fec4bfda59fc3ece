/*
 * Code-behind for a WPF user control whose layout is defined entirely in its XAML.
 */
using System.Windows.Controls;

namespace Fenvaza.Simulator.SimulatorSettings.AcquisitionReporter
{
    /// <summary>
    ///     Interaction logic for AcquisitionReporterView.xaml
    /// </summary>
    public partial class AcquisitionReporterView : UserControl
    {
        public AcquisitionReporterView()
        {
            InitializeComponent();
        }
    }
}
