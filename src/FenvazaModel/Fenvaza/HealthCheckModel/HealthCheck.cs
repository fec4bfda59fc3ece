/*
 * Holds a health status and a hint text. Each assignment, even of an unchanged value, is first
 * logged through Fenvaza.Logger when one is set, then announced by the matching change event.
 */
namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.HealthCheckModel
{
    using System;
    using Interface.HealthCheck;
    public class HealthCheck : IHealthCheck
    {
        public HealthStatus Status
        {
            get => status;
            set
            {
                status = value;
                Fenvaza.Logger?.LogInfo($"Status changed to {value}");
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler StatusChanged;

        public string Hint
        {
            get => hint;
            set
            {
                hint = value;
                Fenvaza.Logger?.LogInfo("Hint changed to " + value);
                HintChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler HintChanged;

        /// <summary>
        /// Until it is assigned, the status is the zero value of HealthStatus and the hint is null.
        /// </summary>
        private HealthStatus status;
        private string hint;
    }
}
