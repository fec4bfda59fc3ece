using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    /// <summary>
    /// Class for for the Results Dataset grain size parameter.
    /// </summary>
    [DataContract(IsReference = true)]
    public class SimulatorDataSetParameterGrainSize : SimulatorDataSetParameter, IGrainSize
    {
        [DataMember]
        private double grainSize;
        /// <summary>
        /// Gets or sets the grain size.
        /// </summary>
        /// <value>
        /// The grain size.
        /// </value>
        public double Value
        {
            get => grainSize;
            set
            {
                grainSize = value;
                ValidateGrainSize();
            }
        }

        public SimulatorDataSetParameterGrainSize()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_GrainSize;
            // Default is 0.0001, 100 µm, inside the valid range.
            Value = 0.0001;
        }

        /// <summary>
        /// Check if the grain size value is valid.
        /// </summary>
        void ValidateGrainSize()
        {
            // Both bounds are inclusive: exactly 1 µm (0.000001) and exactly 10 mm (0.01) are
            // valid. The lower bound is tested first, so only one hint is ever shown.
            if (Value < 0.000001)
            {
                IsValidHint = "Grain Size must be greater than 1um";
                IsValid = false;
                return;
            }

            if (Value > 0.01)
            {
                IsValidHint = "Grain Size must be smaller than 10mm";
                IsValid = false;
                return;
            }

            IsValidHint = null;
            IsValid = true;
        }
    }
}
