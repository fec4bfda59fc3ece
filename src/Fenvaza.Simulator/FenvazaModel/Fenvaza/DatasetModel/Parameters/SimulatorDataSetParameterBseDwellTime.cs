/*
 * Holds the BSE dwell time as a double that must be strictly positive. Every assignment to Value
 * revalidates it and refreshes the hint and IsValid.
 */
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    public class SimulatorDataSetParameterBseDwellTime : SimulatorDataSetParameter, IBseDwellTime
    {
        [DataMember] 
        private double bseDwellTime;

        public double Value
        {
            get => bseDwellTime;
            set
            {
                bseDwellTime = value;
                ValidateBseDwellTime();
            }
        }

        public SimulatorDataSetParameterBseDwellTime()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_BseDwellTime;
            // Assigning through Value runs validation, so the default of 1E-6 leaves a valid
            // parameter with a null hint.
            Value = 1E-6;
        }

        void ValidateBseDwellTime()
        {
            if (Value <= 0)
            {
                IsValidHint = "BSE dwell must be greater than 0s";
                IsValid = false;
                return;
            }

            IsValidHint = null;
            IsValid = true;
        }
    }
}
