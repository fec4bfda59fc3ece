/*
 * Code-behind for the simulator settings window that only loads its XAML layout.
 */
using System.Windows;

namespace Fenvaza.Simulator.SimulatorSettings
{
    public partial class SimulatorSettingsWindow : Window
    {
        public SimulatorSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
