/*
 * Holds a Guid parameter that accepts every assignment as valid. The constructor seeds it with a
 * fresh random Guid.
 */
using System;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    public class SimulatorDataSetParameterExternalDatasetId : SimulatorDataSetParameter, IExternalDatasetId
    {
        [DataMember] 
        private Guid externalDatasetId;

        public Guid Value
        {
            get => externalDatasetId;
            set
            {
                externalDatasetId = value;
                ValidateExternalId();
            }
        }

        public SimulatorDataSetParameterExternalDatasetId()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_ExternalDatasetId;
            Value = Guid.NewGuid();
        }
        
        /// <summary>
        /// Any Guid passes, Guid.Empty included. The method only resets the hint and validity so
        /// that both change events fire.
        /// </summary>
        void ValidateExternalId()
        {
            IsValidHint = null;
            IsValid = true;
        }
    }
}
