/*
 * Holds a data-contract snapshot of a dataset so that it can be serialized. CopyFromDataset copies
 * the flags, hints, id and state from any IDataset. It also stores the dataset's results, reporter
 * and parameters, cast to the simulator's concrete types, and the read-only interface properties
 * hand those objects back. The three backing fields are private but marked as data members, so the
 * serializer writes and reads them even though callers see only their interface views.
 */
using System;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Parameters;
using Fenvaza.Interface.Dataset.Results;
using System.Runtime.Serialization;

namespace Fenvaza.Simulator
{
    /// <summary>
    /// IsReference keeps object identity when serialized, so an object reached twice in the graph
    /// is written once and then referenced; the KnownType entries let these concrete types appear
    /// where a more general type is declared.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ChannelMetadata))]
    [KnownType(typeof(Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel.ImageResult))]
    public class DatasetSerialized : IDatasetSerialized
    {
        [DataMember]
        public bool CanAcquire { get; set; }

        [DataMember]
        public bool CanSetup { get; set; }

        [DataMember]
        public SetupState State { get; set; }

        [DataMember]
        public string CanAcquireHint { get; set; }

        [DataMember]
        private Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.Results.Results results;

        [DataMember]
        private Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel.AcquisitionReporter reporter;

        [DataMember]
        private Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters.SimulatorDataSetParameters parameters;

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string SetupHint { get; set; }

        /// <summary>
        /// Has no DataMember attribute and is not set by CopyFromDataset, so it is never part of
        /// the snapshot.
        /// </summary>
        public TimeSpan SetupTimeInSeconds { get; set; }

        public IAcquisitionReporter AcquisitionReporter
        {
            get
            {
                return reporter;
            }
        }

        public IResults Results
        {
            get
            {
                return results;
            }
        }

        public IDataSetParameters Parameters
        {
            get
            {
                return parameters;
            }
        }

        /// <summary>
        /// Overwrites every data member from the given dataset.
        /// </summary>
        public void CopyFromDataset(IDataset dataset)
        {
            CanAcquire = dataset.CanAcquire;
            CanSetup = dataset.CanSetup;
            CanAcquireHint = dataset.CanAcquireHint;
            SetupHint = dataset.SetupHint;
            Id = dataset.Id;
            State = dataset.State;
            // Each cast throws InvalidCastException when the dataset's part is not the simulator's
            // own implementation.
            results = (Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.Results.Results)dataset.Results;
            reporter = (Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel.AcquisitionReporter)dataset.AcquisitionReporter;
            parameters = (Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters.SimulatorDataSetParameters)dataset.Parameters;
        }
    }
}
