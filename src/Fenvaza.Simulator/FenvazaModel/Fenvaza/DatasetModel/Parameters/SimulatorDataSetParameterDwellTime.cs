using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    /// <summary>
    /// Class for for the Results Dataset dwell time parameter.
    /// </summary>
    [DataContract(IsReference = true)]
    public class SimulatorDataSetParameterDwellTime : SimulatorDataSetParameter, IDwellTime
    {
        [DataMember]
        private double dwellTime;
        /// <summary>
        /// Gets or sets the dwell time.
        /// </summary>
        /// <value>
        /// The dwell time.
        /// </value>
        public double Value
        {
            get => dwellTime;
            set
            {
                dwellTime = value;
                ValidateDwellTime();
            }
        }

        public SimulatorDataSetParameterDwellTime()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_DwellTime;
            Value = 0.008;
        }

        /// <summary>
        /// Check if the dwell time value is valid.
        /// </summary>
        void ValidateDwellTime()
        {
            if (Value < 0.001)
            {
                IsValidHint = "Dwell time must be greater than 1ms";
                IsValid = false;
                return;
            }

            if (Value > 1)
            {
                IsValidHint = "Dwell time must be smaller than 1s";
                IsValid = false;
                return;
            }

            IsValidHint = null;
            IsValid = true;
        }
    }
}
