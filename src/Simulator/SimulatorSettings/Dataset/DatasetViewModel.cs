/*
 * Wraps a simulator dataset model for the settings UI and forwards state, identity and acquisition
 * parameters to it. The constructor relays the model's AcquisitionParametersChanged event as
 * PropertyChanged for AcquisitionParameters, so bindings refresh. The setup delay is kept as text,
 * and the setter writes the parsed TimeSpan to the model before storing that text.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Fenvaza.Simulator.SimulatorSettings.MvvmBase;
using Fenvaza.Interface.Dataset;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel;

namespace Fenvaza.Simulator.SimulatorSettings.Dataset
{
    using AcquisitionReporter = FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel.AcquisitionReporter;

    public class DatasetViewModel : ViewModelBase
    {
        private FenvazaModel.Fenvaza.DatasetModel.Dataset dataset;
        /// <summary>
        /// Starts as "00:00:02", the constant-format text for two seconds; the model is not written
        /// until the setter runs.
        /// </summary>
        private string setupTimeDelayInSeconds = new TimeSpan(0, 0, 2).ToString();

        /// <summary>
        /// Lists every SetupState member as the choices for a selector.
        /// </summary>
        public ObservableCollection<SetupState> States { get; set; } =
            new ObservableCollection<SetupState>(Enum.GetValues(typeof(SetupState)).Cast<SetupState>());

        public DatasetViewModel(FenvazaModel.Fenvaza.DatasetModel.Dataset dataset)
        {
            this.dataset = dataset;
            Reporter = (AcquisitionReporter)dataset.AcquisitionReporter;

            dataset.AcquisitionParametersChanged += (sender, args) =>
            {
                OnPropertyChanged(nameof(AcquisitionParameters));
            };
        }

        public SetupState State
        {
            get
            {
                return dataset.State;
            }

            // Writes straight to the model; no PropertyChanged is raised here.
            set
            {
                dataset.State = value;
            }
        }

        public AcquisitionReporter Reporter { get; }

        public string SetupTimeDelayInSeconds
        {
            get { return setupTimeDelayInSeconds; }
            set
            {
                try
                {
                    // With the "g" format and invariant culture, text such as "0:00:05" parses; on
                    // failure neither the model nor the text changes, and a ValidationException
                    // goes to the binding.
                    dataset.SetupTimeDelayInSeconds = TimeSpan.ParseExact(value, "g", CultureInfo.InvariantCulture);
                    setupTimeDelayInSeconds = value;
                }
                catch
                {
                    throw new ValidationException("Incorrect format of time span. Use HH:mm:ss.");
                }
            }
        }

        public Guid Id => dataset.Id;

        public IAcquisitionParameters AcquisitionParameters => dataset.AcquisitionParameters;

        public string AcquisitionPropertyDwellTimeMS
        {
            get
            {
                // The dwell time is read only when Settings.SupportsDatasetParameters is set;
                // otherwise a fixed message is shown in its place.
                if (Settings.SupportsDatasetParameters)
                    return dataset.Parameters.DwellTime.Value.ToString();
                else
                    return "Acquisition Properties not supported";
            }
        }
    }
}
