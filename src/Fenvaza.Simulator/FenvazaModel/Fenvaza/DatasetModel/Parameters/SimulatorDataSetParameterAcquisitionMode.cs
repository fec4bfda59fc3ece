/*
 * Holds an acquisition-mode string that must match one of a fixed list of mode names. Setting
 * Value stores the string and then revalidates it. Validation sets IsValidHint before IsValid, so
 * a listener on the validity change already sees the new hint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    /// <summary>
    /// Class for the Results Dataset acquisition mode parameter.
    /// </summary>
    [DataContract(IsReference = true)]
    public class SimulatorDataSetParameterAcquisitionMode : SimulatorDataSetParameter, IAcquisitionMode
    {
        [DataMember]
        private string acquisitionMode;
        /// <summary>
        /// Gets or sets the acquisition mode.
        /// </summary>
        /// <value>
        /// The acquisition mode.
        /// </value>
        public string Value
        {
            get => acquisitionMode;
            set
            {
                acquisitionMode = value;
                ValidateAcquisitionMode();
            }
        }

        /// <summary>
        /// Serialized with the value, so a deserialized instance keeps the list it was saved with.
        /// The first entry is the default mode.
        /// </summary>
        [DataMember] 
        private List<string> simulatorAcquistionModes = new List<string>()
        {
            "Grid",
            "Centroid",
            "Simulator Mode"
        };

        public SimulatorDataSetParameterAcquisitionMode()
        {
            // Writes the field directly, so no validation runs here; IsValid and the hint are set
            // explicitly below.
            acquisitionMode = simulatorAcquistionModes.First();
            IsAvailable = Settings.AcquisitionPropertyAvailable_AcquisitionMode;
            IsValid = true;
            IsValidHint = string.Empty;
        }
        
        /// <summary>
        /// Gets the avaliable acquisition modes.
        /// </summary>
        /// <returns></returns>
        public IList<string> GetAvailableAcquisitionModes()
        {
            // Returns the live list, not a copy, so adding to it changes which modes pass
            // validation.
            return simulatorAcquistionModes;
        }

        /// <summary>
        /// Checks if the acquisition mode is valid.
        /// </summary>
        void ValidateAcquisitionMode()
        {
            // The comparison ignores case under the current culture, so "grid" passes while
            // keeping the caller's casing. A null value matches no entry and fails.
            if (!(simulatorAcquistionModes.Contains(acquisitionMode, StringComparer.CurrentCultureIgnoreCase)))
            {
                // Each += raises IsValidHintChanged again, so listeners see the hint grow one
                // indented line per mode.
                IsValidHint = "Invalid acquisition mode. Available modes:\n";
                foreach (string availableMode in simulatorAcquistionModes)
                {
                    IsValidHint += $"    {availableMode}\n";
                }

                IsValid = false;
                return;
            }
            
            IsValidHint = null;
            IsValid = true;
        }
    }
}
