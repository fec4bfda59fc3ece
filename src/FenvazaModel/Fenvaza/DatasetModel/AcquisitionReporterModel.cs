/*
 * Holds the observable state of a simulated acquisition: its state, channel count, description and
 * time estimates. Each property raises its own event whenever it is assigned, even to an unchanged
 * value. Text input for the estimate is checked and converted in EstimatedTimeInput, which sets
 * EstimatedTime. EstimatedTime in turn resets EstimatedTimeLeft, so one valid edit raises
 * EstimatedTimeLeftChanged and then EstimatedTimeChanged. The simulator service is looked up from
 * the service locator rather than held in a field.
 */
namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel
{
    using Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.DataAnnotations;
    using Interface.Dataset.AcquisitionReporter;

    public class AcquisitionReporter : IAcquisitionReporter
    {
        /// <summary>
        /// Filled with every value of the AcquisitionState enum, so a list bound to it offers all
        /// states.
        /// </summary>
        public ObservableCollection<AcquisitionState> AcquisitionStates { get; set; } =
            new ObservableCollection<AcquisitionState>((AcquisitionState[]) Enum.GetValues(typeof(AcquisitionState)));

        /// <summary>
        /// Resolved anew on each access; nothing is cached.
        /// </summary>
        protected IAcquisitionSimulatorService AcquisitionSimulatorService =>
            ServiceLocator.Current.GetService<IAcquisitionSimulatorService>();

        /// <summary>
        /// Field initializers run before this body, so the default "00:00:05" is parsed here into a
        /// five-second estimate and time left.
        /// </summary>
        public AcquisitionReporter()
        {
            EstimatedTime = TimeSpan.Parse(EstimatedTimeInput);
            EstimatedTimeLeft = EstimatedTime;
        }

        private int numberOfChannels = 2;
        private AcquisitionState acquisitionState;
        private TimeSpan estimatedTime;
        private TimeSpan estimatedTimeLeft;
        private string description;
        private string estimatedTimeInput = "00:00:05";
        
        public string EstimatedTimeInput
        {
            get
            {
                return estimatedTimeInput;
            }

            set
            {
                // The estimate is updated before the text is stored, so on failure both keep their
                // previous values. Format "g" with the invariant culture accepts input such as
                // "1:02:03", which gives one hour, two minutes and three seconds.
                try
                {
                    EstimatedTime = TimeSpan.ParseExact(value, "g", System.Globalization.CultureInfo.InvariantCulture);
                    estimatedTimeInput = value;
                }
                catch 
                {
                    // Any parse failure, null input included, surfaces as this
                    // ValidationException.
                    throw new ValidationException("Incorrect format of time span. Use HH:mm:ss.");

                }

            }
        }

        public int NumberOfChannels
        {
            get => numberOfChannels;
            set
            {
                numberOfChannels = value;
                NumberOfChannelsChanged?.Invoke(this, new global::Fenvaza.Simulator.Common.EventArgs<int>(numberOfChannels));
            }
        }
        public event EventHandler<global::Fenvaza.Simulator.Common.EventArgs<int>> NumberOfChannelsChanged;
        
        public AcquisitionState AcquisitionState
        {
            get => acquisitionState;
            set
            {
                acquisitionState = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler StateChanged;
        
        public TimeSpan EstimatedTime
        {
            get => estimatedTime;
            // Setting the total also restarts the countdown by copying it into EstimatedTimeLeft.
            set
            {
                estimatedTime = value;
                EstimatedTimeLeft = value;
                EstimatedTimeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler EstimatedTimeChanged;

        
        public TimeSpan EstimatedTimeLeft
        {
            get => estimatedTimeLeft;
            set
            {
                estimatedTimeLeft = value;
                EstimatedTimeLeftChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler EstimatedTimeLeftChanged;
        
        public string Description
        {
            get => description;
            set
            {
                description = value;
                DescriptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler DescriptionChanged;
    }
}
