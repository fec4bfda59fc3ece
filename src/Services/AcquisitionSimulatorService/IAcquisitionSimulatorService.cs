/*
 * Declares the contract for a simulated acquisition. Start takes channel ids, a dataset,
 * acquisition parameters and dataset parameters, and yields image results. Callers follow progress
 * through AcquisitionState and EstimatedTimeLeft, each paired with a change event, and through a
 * separate event that carries a Guid.
 */
using System;
using System.Collections.Generic;
using Fenvaza.Interface;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Parameters;
using Fenvaza.Interface.Dataset.Results;

namespace Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService
{
    public interface IAcquisitionSimulatorService
    {
        #region Methods

        /// <summary>
        /// Results come back as an IEnumerable, so when and how images are produced is left to the
        /// implementation.
        /// </summary>
        IEnumerable<IImageResult> Start(List<Guid> channelsToAcquire, IDataset dataset,
            IAcquisitionParameters acquisitionParameters, IDataSetParameters parameters);
        void Stop();
        void Setup(Guid datasetId);
        bool IsAcquiring();
        bool IsCurrentDatasetAcquiring(IDataset dataset);

        #endregion Methods

        #region Properties

        AcquisitionState AcquisitionState { get; }
        TimeSpan EstimatedTimeLeft { get; }

        #endregion Properties

        #region Events

        event EventHandler EstimatedTimeLeftChanged;

        event EventHandler StateChanged;

        event EventHandler<Guid> SetupStateChanged;

        #endregion Events
    }
}
