using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    /// <summary>
    /// Class for for the Results Dataset X-ray spacing parameter.
    /// </summary>
    [DataContract(IsReference = true)]
    public class SimulatorDataSetParameterXRaySpacing : SimulatorDataSetParameter, IXRaySpacing
    {
        [DataMember]
        private double xraySpacing;
        /// <summary>
        /// Gets or sets the X-ray spacing.
        /// </summary>
        /// <value>
        /// The X-ray spacing.
        /// </value>
        public double Value
        {
            get => xraySpacing;
            set
            {
                // Stored before validation, so an out-of-range spacing is kept and only marked
                // invalid.
                xraySpacing = value;
                ValidateXRaySpacing();
            }
        }

        public SimulatorDataSetParameterXRaySpacing()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_XRaySpacing;
            // Default is 0.00001, 10 µm, inside the valid range.
            Value = 0.00001;
        }

        /// <summary>
        /// Check if the X-ray spacing value is valid.
        /// </summary>
        void ValidateXRaySpacing()
        {
            // Both bounds are inclusive: exactly 1 µm (0.000001) and exactly 1 mm (0.001) are
            // valid. The lower check comes first, so one hint at a time.
            if (Value < 0.000001)
            {
                IsValidHint = "X-ray Spacing must be greater than 1um";
                IsValid = false;
                return;
            }

            if (Value > 0.001)
            {
                IsValidHint = "X-ray Spacing must be smaller than 1mm";
                IsValid = false;
                return;
            }

            IsValidHint = null;
            IsValid = true;
        }
    }
}
