/*
 * Wraps a health check model for data binding. Status and Hint read and write straight through to
 * the model, and setting Status also sets a hint text that matches the new status. Reset swaps in
 * another model object and raises change notifications so that bound views reread both values from
 * it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvaza.Simulator.SimulatorSettings.MvvmBase;
using Fenvaza.Interface.HealthCheck;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.HealthCheckModel;

namespace Fenvaza.Simulator.SimulatorSettings.HealthCheck
{
    public class HealthCheckViewModel : ViewModelBase
    {
        private FenvazaModel.Fenvaza.HealthCheckModel.HealthCheck healthCheck;

        public HealthCheckViewModel(FenvazaModel.Fenvaza.HealthCheckModel.HealthCheck healthCheck)
        {
            this.healthCheck = healthCheck;
        }

        /// <summary>
        /// Lists every HealthStatus value once, in order of underlying value, so a selector can
        /// offer all statuses.
        /// </summary>
        public ObservableCollection<HealthStatus> Statuses { get; } =
            new ObservableCollection<HealthStatus>(Enum.GetValues(typeof(HealthStatus)).Cast<HealthStatus>());

        public HealthStatus Status
        {
            get
            {
                return healthCheck.Status;
            }

            set
            {
                healthCheck.Status = value;
                // Nominal and NominalNotConnected clear the hint, and any value not named here
                // leaves the current hint as it is.
                switch (healthCheck.Status)
                {
                    case HealthStatus.NominalNotConnected:
                    case HealthStatus.Nominal:
                        Hint = "";
                        break;
                    case HealthStatus.Failure:
                        Hint = "Please check the FENVAZA connection and try again.";
                        break;
                    case HealthStatus.Warning:
                        Hint = "Please make sure the application is running and try again.";
                        break;
                    default:
                        break;
                }
            }
        }

        public string Hint
        {
            get
            {
                return healthCheck.Hint;
            }

            set
            {
                healthCheck.Hint = value;
                OnPropertyChanged(nameof(Hint));
            }
        }

        /// <summary>
        /// The Status setter is not run here, so the hint shown is whatever the new model already
        /// holds.
        /// </summary>
        public void Reset(FenvazaModel.Fenvaza.HealthCheckModel.HealthCheck fenvazaHealthCheck)
        {
            healthCheck = fenvazaHealthCheck;
            OnPropertyChanged(nameof(Hint));
            OnPropertyChanged(nameof(Status));
        }
    }
}
