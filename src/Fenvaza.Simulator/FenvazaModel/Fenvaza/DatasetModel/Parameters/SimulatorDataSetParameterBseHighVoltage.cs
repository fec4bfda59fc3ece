/*
 * Holds the BSE high voltage and revalidates it on each assignment, so IsValid and IsValidHint
 * track the current Value; availability comes from Settings.
 */
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    public class SimulatorDataSetParameterBseHighVoltage : SimulatorDataSetParameter, IBseHighVoltage
    {
        [DataMember] 
        private double bseHighVoltage;

        public double Value
        {
            get => bseHighVoltage;
            set
            {
                bseHighVoltage = value;
                ValidateBseHighVoltage();
            }
        }

        public SimulatorDataSetParameterBseHighVoltage()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_BseHighVoltage;
            // Assigning through the property runs validation, so a new instance starts valid.
            Value = 20000;
        }
        
        void ValidateBseHighVoltage()
        {
            // Zero or negative is rejected; with no upper bound, any positive value such as 20000
            // passes.
            if (Value <= 0)
            {
                IsValidHint = "BSE High Voltage must be greater than 0V";
                IsValid = false;
                return;
            }

            IsValidHint = null;
            IsValid = true;
        }
    }
}
