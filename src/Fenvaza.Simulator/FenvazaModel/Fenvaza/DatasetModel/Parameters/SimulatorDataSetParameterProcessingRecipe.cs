/*
 * Holds a free-form recipe string that accepts any value, null included. The constructor sets the
 * default "None" through Value.
 */
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    public class SimulatorDataSetParameterProcessingRecipe : SimulatorDataSetParameter, IProcessingRecipe
    {
        [DataMember] 
        private string processingRecipe;

        public string Value
        {
            get => processingRecipe;
            set
            {
                processingRecipe = value;
                ValidateProcessingRecipe();
            }
        }

        public SimulatorDataSetParameterProcessingRecipe()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_ProcessingRecipe;
            Value = "None";
        }
        
        /// <summary>
        /// This never fails. It only clears the hint and sets IsValid to true, which raises both
        /// change events on every assignment.
        /// </summary>
        void ValidateProcessingRecipe()
        {
            IsValidHint = null;
            IsValid = true;
        }
    }
}
