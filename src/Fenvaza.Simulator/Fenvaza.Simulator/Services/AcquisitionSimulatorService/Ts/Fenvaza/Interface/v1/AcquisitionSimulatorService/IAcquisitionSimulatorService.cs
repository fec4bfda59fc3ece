/*
 * Declares the contract for simulated acquisition: starting it on chosen channels of a dataset,
 * stopping it, setting up a dataset by id, and reading state and estimated time left, with events
 * raised when these change.
 */
using Fenvaza.Interface.v1.Dataset;
using Fenvaza.Interface.v1.Dataset.Parameters;
using Fenvaza.Interface.v1.Dataset.AcquisitionReporter;
using Fenvaza.Interface.v1.Dataset.Results;
using System;
using System.Collections.Generic;

namespace Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.v1.AcquisitionSimulatorService
{
    public interface IAcquisitionSimulatorService
    {
        IEnumerable<IImageResult> Start(List<Guid> channelsToAcquire, IDataset dataset, IAcquisitionParameters acquisitionParameters, IDataSetParameters parameters);

        void Stop();

        void Setup(Guid datasetId);

        bool IsAcquiring();
        /// <summary>
        /// Unlike IsAcquiring, this takes a dataset, so it can answer for that dataset alone.
        /// </summary>
        bool IsCurrentDatasetAcquiring(IDataset dataset);

        AcquisitionState AcquisitionState { get; }
        TimeSpan EstimatedTimeLeft { get; }

        event EventHandler EstimatedTimeLeftChanged;
        event EventHandler StateChanged;
        event EventHandler<Guid> SetupStateChanged;
    }
}
