/*
 * Holds a system type string that must be non-empty. The constructor assigns "Simulator" through
 * Value, so the default is validated at once.
 */
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    public class SimulatorDataSetParameterSystemType : SimulatorDataSetParameter, ISystemType
    {
        [DataMember] 
        private string systemType;

        public string Value
        {
            get => systemType;
            set
            {
                systemType = value;
                ValidateSystemType();
            }
        }

        public SimulatorDataSetParameterSystemType()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_SystemType;
            Value = "Simulator";
        }
        
        void ValidateSystemType()
        {
            // Null and "" fail with the same hint. A whitespace-only string such as " " passes.
            if (string.IsNullOrEmpty(Value))
            {
                IsValidHint = "System type required!";
                IsValid = false;
                return;
            }

            IsValidHint = null;
            IsValid = true;
        }
    }
}
