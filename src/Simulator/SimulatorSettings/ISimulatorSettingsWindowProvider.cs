using System.Windows;

namespace Fenvaza.Simulator.SimulatorSettings
{
    /// <summary>
    /// Gives the host the simulator's settings window.
    /// </summary>
    public interface ISimulatorSettingsWindowProvider
    {
        Window GetSettingsWindow();
    }
}
