using System;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    /// <summary>
    /// Base class for Results Dataset parameters.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class SimulatorDataSetParameter : IDataSetParameter
    {
        [DataMember]
        private bool isAvailable;
        /// <summary>
        ///  Gets a value indicating whether this results dataset parameter is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is available; otherwise, <c>false</c>.
        /// </value>
        public bool IsAvailable
        {
            get => isAvailable;
            set
            {
                isAvailable = value;
                IsAvailableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when <see cref="IsAvailable" /> changed event.
        /// </summary>
        public event EventHandler IsAvailableChanged;

        [DataMember]
        private bool isValid;
        /// <summary>
        ///  Gets a value indicating whether this results dataset parameter is valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid {
            get => isValid;
            set
            {
                isValid = value;
                IsValidChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when <see cref="IsValid" /> changed event.
        /// </summary>
        public event EventHandler IsValidChanged;

        [DataMember]
        private string isValidHint;
        /// <summary>
        ///  Gets the hint why this result dataset parameter is not valid.
        /// </summary>
        /// <value>
        ///   The hint.
        /// </value>
        public string IsValidHint
        {
            get => isValidHint;
            set
            {
                isValidHint = value;
                IsValidHintChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Occurs when <see cref="IsValidHint" /> changed event.
        /// </summary>
        public event EventHandler IsValidHintChanged;
    }
}
