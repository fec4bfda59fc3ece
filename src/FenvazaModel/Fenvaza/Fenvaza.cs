/*
 * Simulates a Fenvaza device whose datasets live in two parallel collections, raw Dataset objects
 * and their DatasetViewModel wrappers, kept in step by CreateDataset and Reset. Construction
 * registers service factories with the ServiceLocator, hands this instance to the serialization
 * service and loads any previous data. Dispose saves the state back through the same service.
 * GetDataset returns a dataset by id and marks its view model as selected, raising
 * SelectedDatasetChanged. Reset empties everything, deletes the stored data and raises
 * ResetInitiated.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Fenvaza.Interface;
using Fenvaza.Interface.ApplicationLogger;
using Fenvaza.Interface.Dataset;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.AboutModel;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.HealthCheckModel;
using Fenvaza.Simulator.Services.AcquisitionSimulatorService;
using Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
using Fenvaza.Simulator.Services.FenvazaSerializationService;
using Fenvaza.Simulator.SimulatorSettings;
using Fenvaza.Simulator.SimulatorSettings.Dataset;
using Fenvaza.Interface.HealthCheck;
using Fenvaza.Interface.About;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza
{
    public class Fenvaza : IFenvaza, IDisposable, ISimulatorSettingsWindowProvider
    {
        private IFenvazaSerializationService fenvazaSerializationService;
        /// <summary>
        /// Static, so every new instance overwrites the logger shared by all instances; calls use
        /// ?. so a null logger is tolerated.
        /// </summary>
        public static IApplicationLogger Logger { get; private set; }

        /// <summary>
        ///     Determines if the simulator supports dataset parameters
        /// </summary>
        public bool HasDatasetParameters => Settings.SupportsDatasetParameters;

        public bool IsQueuingSupported => true;

        public IHealthCheck HealthCheck { get; set; } = new HealthCheck();

        public IAbout About { get; set; } = new About();

        /// <summary>
        /// Holds the same datasets as Datasets, one wrapper per dataset; GetDataset depends on both
        /// lists holding each id exactly once.
        /// </summary>
        public ObservableCollection<DatasetViewModel> DatasetsList = new ObservableCollection<DatasetViewModel>();

        public ObservableCollection<Dataset> Datasets = new ObservableCollection<Dataset>();

        public Fenvaza(IApplicationLogger applicationLogger)
        {
            Logger = applicationLogger;
            Initialize();
        }

        private void Initialize()
        {
            ServiceLocator.Current.RegisterService<IAcquisitionSimulatorService>(() => { return new Services.AcquisitionSimulatorService.AcquisitionSimulatorService(); });

            ServiceLocator.Current.RegisterService<IFenvazaSerializationService>(
                () => new Services.FenvazaSerializationService.FenvazaSerializationService());

            // Must follow the registration above, which supplies the factory this lookup resolves.
            fenvazaSerializationService = ServiceLocator.Current.GetService<IFenvazaSerializationService>();

            try
            {
                // The service is given this instance before anything is loaded.
                fenvazaSerializationService.UpdateFenvazaState(this);

                if (fenvazaSerializationService.IsPreviousDataExist())
                {
                    fenvazaSerializationService.LoadData();
                }
            }
            catch (Exception ex)
            {
                // ReSharper disable once ConstantConditionalAccessQualifier
                Logger?.LogError("Unable to load Fenvaza settings", ex);
            }
        }

        /// <summary>
        /// The workspace argument is ignored; each call gets a fresh random Guid and is added to
        /// both collections.
        /// </summary>
        public IDataset CreateDataset(string workspace)
        {
            var dataset = new Dataset(Guid.NewGuid());

            Logger?.LogInfo($"Creating new dataset with id={dataset.Id}");

            Datasets.Add(dataset);
            DatasetsList.Add(new DatasetViewModel(dataset));

            return dataset;
        }

        public IDataset CreateDataset(Guid templateDatasetId, string workspace)
        {
            throw new NotSupportedException();
        }

        public bool IsDatasetCloningSupported { get; } = false;

        private DatasetViewModel selectedDataset;

        public DatasetViewModel SelectedDataset
        {
            get => selectedDataset;
            // Raises the event on every assignment, even when the value is unchanged or null.
            set
            {
                selectedDataset = value;
                SelectedDatasetChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedDatasetChanged;

        public IDataset GetDataset(Guid datasetId, string workspace)
        {
            Logger?.LogInfo($"Returning dataset with id={datasetId}");

            // An unknown id yields null rather than an exception; the check runs against the
            // view-model list only.
            if (DatasetsList.All(i => i.Id != datasetId))
            {
                Logger?.LogInfo($"Dataset with id={datasetId} does not exist");
                return null;
            }

            SelectedDataset = DatasetsList.Single(dataset => dataset.Id == datasetId);

            // Single throws if Datasets lacks this id or holds it twice, for example when the two
            // collections fall out of step.
            return Datasets.Single(dataset => dataset.Id == datasetId);
        }

        public void Dispose()
        {
            // Disposal only persists state; save errors are logged, never thrown.
            ApplySave();
        }

        private void ApplySave()
        {
            try
            {
                // Refreshes the state handed to the service so the save reflects the current
                // datasets.
                fenvazaSerializationService.UpdateFenvazaState(this);

                fenvazaSerializationService.SaveData();
            }
            catch (Exception ex)
            {
                Logger?.LogError("Unable to save Fenvaza settings", ex);
            }
        }

        public void Reset()
        {
            DatasetsList.Clear();
            Datasets.Clear();
            HealthCheck = new HealthCheck();
            About = new About();

            // Stored data is deleted before ResetInitiated fires, so handlers run against the
            // already-reset state.
            fenvazaSerializationService.RemoveData();
            ResetInitiated?.Invoke(this, EventArgs.Empty);

            Logger?.LogInfo("Fenvaza settings have been reset to their defaults.");
        }

        public event EventHandler ResetInitiated;

        /// <summary>
        /// A new window and view model are built on every call, both bound to this instance.
        /// </summary>
        public Window GetSettingsWindow()
        {
            return new SimulatorSettingsWindow
            {
                DataContext = new SimulatorSettingsViewModel(this)
            };
        }
    }
}
