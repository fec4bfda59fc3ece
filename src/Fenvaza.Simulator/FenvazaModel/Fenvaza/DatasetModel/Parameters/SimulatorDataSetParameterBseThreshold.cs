/*
 * Holds the BSE threshold; out-of-range assignments are clamped to 0..1 rather than marked
 * invalid, so IsValid ends true after each set.
 */
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    public class SimulatorDataSetParameterBseThreshold : SimulatorDataSetParameter, IBseThreshold
    {
        [DataMember] 
        private double bseThreshold;
        
        public double Value
        {
            get => bseThreshold;
            set
            {
                bseThreshold = value;
                ValidateBseThreshold();
            }
        }

        public SimulatorDataSetParameterBseThreshold()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_BseThreshold;
            Value = 0.12;
        }

        void ValidateBseThreshold()
        {
            // Clamping goes through the setter, which reruns this check once on the in-range
            // value; e.g. -0.5 becomes 0 and 1.3 becomes 1.
            if (Value < 0)
            {
                Value = 0;
            }
            else if (Value > 1)
            {
                Value = 1;
            }

            IsValidHint = null;
            IsValid = true;
        }
    }
}
