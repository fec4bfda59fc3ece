/*
 * Holds the simulator's element names and revalidates them each time SetElements replaces the
 * list, adding one hint line per problem and setting IsValid once at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    [DataContract(IsReference = true)]
    public class SimulatorDataSetParameterElements : SimulatorDataSetParameter, IElements
    {
        [DataMember]
        private List<string> elements = new List<string>();

        /// <summary>
        /// Starts valid with an empty list; validation is not run here, and an empty list would
        /// pass it.
        /// </summary>
        public SimulatorDataSetParameterElements()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_Elements;
            IsValid = true;
            IsValidHint = string.Empty;
        }

        /// <summary>
        /// Set the element collection for the simulator.
        /// </summary>
        /// <param name="elements"></param>
        public void SetElements(List<string> elements)
        {
            this.elements = elements;
            ValidateElementCollection();
        }

        /// <summary>
        /// Gets the current element collection.
        /// </summary>
        /// <returns></returns>
        public List<string> GetElements()
        {
            // Returns the stored list itself, so edits made through it skip validation until
            // SetElements is called again.
            return elements;
        }

        /// <summary>
        /// Checks if the element collection is valid.
        /// </summary>
        void ValidateElementCollection()
        {
            // The hint is reset to null and grown with +=, which treats null as empty; each append
            // raises IsValidHintChanged.
            IsValidHint = null;
            var isValid = true;

            var enumeratedElements = elements.ToList();
            foreach (var element in enumeratedElements)
            {
                // A null name has no length, skips this test and fails the next one; e.g. "Fe"
                // passes while "Abc" and "" fail.
                if (element?.Length > 2)
                {
                    IsValidHint += $"'{element}' is an invalid element. No element has over 2 characters in it's name\n";
                    isValid = false;
                }
                else if (string.IsNullOrEmpty(element))
                {
                    IsValidHint += $"'{element}' is an invalid element. An element needs a name\n";
                    isValid = false;
                }
            }

            if (elements.Count > 10)
            {
                IsValidHint += $"Simulator only supports up to 10 elements.\n";
                isValid = false;
            }
            
            IsValid = isValid;
        }
    }
}
