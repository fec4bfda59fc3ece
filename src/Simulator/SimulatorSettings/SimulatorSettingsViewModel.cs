/*
 * Backs the simulator settings view. It builds child view models for the health check and the
 * datasets from a Fenvaza model and exposes that model's About object. Image path,
 * dataset-parameter support and the acquisition-property flags are passed straight through to the
 * static Settings class, which saves each change. Resetting goes through the model, and the
 * model's ResetInitiated event makes this view model pick up the model's new health check and
 * About objects. Changing the image path also announces the two resolution properties, because
 * both are read from the currently chosen image file.
 */
using System.Windows;
using Fenvaza.Simulator.SimulatorSettings.Dataset;
using Fenvaza.Simulator.SimulatorSettings.HealthCheck;
using Fenvaza.Simulator.SimulatorSettings.MvvmBase;
using Fenvaza.Simulator.Common;
using Fenvaza.Simulator.FenvazaModel.Fenvaza;
using Microsoft.Win32;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.AboutModel;

namespace Fenvaza.Simulator.SimulatorSettings
{
    public class SimulatorSettingsViewModel : ViewModelBase
    {
        public SimulatorSettingsViewModel(FenvazaModel.Fenvaza.Fenvaza fenvaza)
        {
            // Casts to the concrete model types, so any other implementation throws
            // InvalidCastException here.
            HealthCheck = new HealthCheckViewModel((FenvazaModel.Fenvaza.HealthCheckModel.HealthCheck)fenvaza.HealthCheck);
            About = (About)fenvaza.About;
            DatasetsViewModel = new DatasetsViewModel(fenvaza);
            // The HealthCheck view model object is kept and only its model is swapped, so no
            // notification for HealthCheck is needed; About has a plain setter, so its change is
            // announced explicitly.
            fenvaza.ResetInitiated += (sender, args) =>
            {
                HealthCheck.Reset((FenvazaModel.Fenvaza.HealthCheckModel.HealthCheck)fenvaza.HealthCheck);
                About = (About)fenvaza.About;
                OnPropertyChanged(nameof(About));
            };
            ResetCommand = Command.CreateCommand(
                o =>
                {
                    fenvaza.Reset();
                    // Shown only after Reset returns without throwing.
                    MessageBox.Show("All Fenvaza settings have been reset to their defaults. Data will be cleared when application relaunches.");
                }
                );
            BrowseImageCommand = Command.CreateCommand(BrowseImageFile);
        }

        private void BrowseImageFile(object obj)
        {
            // Filter entries are label|pattern pairs joined by |, with ; separating patterns; the
            // first entry combines all the listed types.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "All Graphics Types|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff|" +
                "BMP|*.bmp|" +
                "GIF|*.gif|" +
                "JPG|*.jpg;*.jpeg|" +
                "PNG|*.png|" +
                "TIFF|*.tif;*.tiff"
            };

            // ShowDialog returns bool?, so comparing with true treats cancel and an unset result
            // alike and leaves the path unchanged.
            if (openFileDialog.ShowDialog() == true)
                SimulatedImagePath = openFileDialog.FileName;
        }

        public HealthCheckViewModel HealthCheck { get; set; }
        public About About { get; set; }
        public DatasetsViewModel DatasetsViewModel { get; }
        public Command ResetCommand { get; }
        public Command BrowseImageCommand { get; }

        public string SimulatedImagePath
        {
            get => Settings.SimulatedImageFilePath;
            set
            {
                // Notifications follow the save, so bound resolution getters reload the newly
                // chosen file.
                Settings.SimulatedImageFilePath = value;
                OnPropertyChanged(nameof(SimulatedImagePath));
                OnPropertyChanged(nameof(ResolutionWidth));
                OnPropertyChanged(nameof(ResolutionHeight));
            }
        }

        /// <summary>
        /// Each read loads the image file through Settings and throws when the path is null or not
        /// a readable image.
        /// </summary>
        public int ResolutionWidth => Settings.ResolutionWidth;

        public int ResolutionHeight => Settings.ResolutionHeight;

        public bool SupportsDatasetParameters
        {
            get => Settings.SupportsDatasetParameters;
            set
            {
                Settings.SupportsDatasetParameters = value;
                OnPropertyChanged(nameof(SupportsDatasetParameters));
            }
        }

        /// <summary>
        /// Exposes seven of the twelve flags held in Settings; these setters raise no
        /// PropertyChanged.
        /// </summary>
        public bool AcquisitionPropertyAvailable_DwellTime
        {
            get => Settings.AcquisitionPropertyAvailable_DwellTime; set
            {
                Settings.AcquisitionPropertyAvailable_DwellTime = value;
            }
        }
        public bool AcquisitionPropertyAvailable_Elements
        {
            get => Settings.AcquisitionPropertyAvailable_Elements; set
            {
                Settings.AcquisitionPropertyAvailable_Elements = value;
            }
        }
        /// <summary>
        /// Binding paths must use this exact spelling, which differs from the Settings property it
        /// forwards to.
        /// </summary>
        public bool AcquisitionPropertyAvailable_AcquistionMode
        {
            get => Settings.AcquisitionPropertyAvailable_AcquisitionMode; set
            {
                Settings.AcquisitionPropertyAvailable_AcquisitionMode = value;
            }
        }
        public bool AcquisitionPropertyAvailable_XRaySpacing
        {
            get => Settings.AcquisitionPropertyAvailable_XRaySpacing; set
            {
                Settings.AcquisitionPropertyAvailable_XRaySpacing = value;
            }
        }
        public bool AcquisitionPropertyAvailable_GrainSize
        {
            get => Settings.AcquisitionPropertyAvailable_GrainSize; set
            {
                Settings.AcquisitionPropertyAvailable_GrainSize = value;
            }
        }
        public bool AcquisitionPropertyAvailable_BseThreshold
        {
            get => Settings.AcquisitionPropertyAvailable_BseThreshold; set
            {
                Settings.AcquisitionPropertyAvailable_BseThreshold = value;
            }
        }

        public bool AcquisitionPropertyAvailable_TileImageHfw
        {
            get => Settings.AcquisitionPropertyAvailable_TileImageHfw; set
            {
                Settings.AcquisitionPropertyAvailable_TileImageHfw = value;
            }
        }
    }
}
