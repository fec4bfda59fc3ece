/*
 * Code-behind for a health-check user control that only loads its XAML layout.
 */
using System.Windows.Controls;
using Fenvaza.Interface.HealthCheck;

namespace Fenvaza.Simulator.SimulatorSettings.HealthCheck
{
    public partial class HealthCheckView : UserControl
    {
        public HealthCheckView()
        {
            InitializeComponent();
        }
    }
}
