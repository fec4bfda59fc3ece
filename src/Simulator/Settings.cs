/*
 * Holds the simulator's process-wide settings in static fields: the simulated image path, the
 * horizontal field width, dataset-parameter support and twelve acquisition-property availability
 * flags. Every setter first stores the value and then calls a save method on the serialization
 * service. That service is resolved through ServiceLocator.Current on each use, so it must be
 * registered before any setter runs, while getters never touch it. Image resolution is not stored;
 * it is read from the image file on every access.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Fenvaza.Simulator.Services.FenvazaSerializationService;

namespace Fenvaza.Simulator
{
    public static class Settings
    {
        /// <summary>
        /// Static initializers run in text order, so this field must stay above
        /// _simulatedImageFilePath, whose initializer reads it; if it were moved below, it would
        /// still be null there, File.Exists(null) would return false and the path would start out
        /// null.
        /// </summary>
        static private string _defaultSimulatedImagePath = Path.Combine(GetExecutingDir(), "VeloxSimulationImage512x512 Int normalized.tif");
        /// <summary>
        /// Starts as null when the bundled image is not beside the assembly, and the resolution
        /// properties cannot read an image until a path is set.
        /// </summary>
        static private string _simulatedImageFilePath = DefaultSimulatedImagePathExists() ? _defaultSimulatedImagePath : null;
        static private double _horizontalFieldWidth = 1;
        private static bool supportsDatasetParameters = false;

        /// <summary>
        /// Every availability flag defaults to true, and all twelve setters below call the same
        /// SaveAvailableAcquisitionProperties.
        /// </summary>
        private static bool acquisitionPropertyDwellTimeAvailable = true;
        private static bool acquisitionPropertyElementsAvailable = true;
        private static bool acquisitionPropertyAcquisitionModeAvailable = true;
        private static bool acquisitionPropertyXRaySpacingAvailable = true;
        private static bool acquisitionPropertyGrainSizeAvailable = true;
        private static bool acquisitionPropertyBseThresholdAvailable = true;
        private static bool acquisitionPropertyTileImageHfwAvailable = true;
        private static bool acquisitionPropertySystemTypeAvailable = true;
        private static bool acquisitionPropertyProcessingRecipeAvailable = true;
        private static bool acquisitionPropertyBseDwellTimeAvailable = true;
        private static bool acquisitionPropertyBseHighVoltageAvailable = true;
        private static bool acquisitionPropertyExternalDatasetIdAvailable = true;

        /// <summary>
        /// Resolved anew on each access, so it follows whatever locator Current returns at that
        /// moment; if no service is registered, a setter throws KeyNotFoundException after its
        /// field has already changed.
        /// </summary>
        static IFenvazaSerializationService fenvazaSerializationService => ServiceLocator.Current.GetService<IFenvazaSerializationService>();

        public static string SimulatedImageFilePath
        {
            get
            {
                return _simulatedImageFilePath;
            }
            set
            {
                // The value is stored before the save, so if saving throws, the in-memory value
                // has still changed.
                _simulatedImageFilePath = value;
                fenvazaSerializationService.SaveSimulatedImageFilePath();
            }
        }

        /// <summary>
        /// Each read opens and decodes the whole file and disposes it through using; a null path, a
        /// missing file or a non-image file makes the read throw.
        /// </summary>
        public static int ResolutionHeight { get { using (Image img = Image.FromFile(SimulatedImageFilePath)) return img.Height; } }

        public static int ResolutionWidth { get { using (Image img = Image.FromFile(SimulatedImageFilePath)) return img.Width; } }

        public static double HorizontalFieldWidth
        { 
            get { 
                return _horizontalFieldWidth; 
            } 
            set
            {
                _horizontalFieldWidth = value;
                fenvazaSerializationService.SaveHorizontalFieldWidth();
            }
        }

        public static bool SupportsDatasetParameters
        {
            get
            {
                return supportsDatasetParameters;
            }
            set
            {
                supportsDatasetParameters = value;
                fenvazaSerializationService.SaveSupportsDatasetParameters();
            }
        }

        public static bool AcquisitionPropertyAvailable_DwellTime
        {
            get => acquisitionPropertyDwellTimeAvailable;
            set
            {
                acquisitionPropertyDwellTimeAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }

        public static bool AcquisitionPropertyAvailable_Elements
        {
            get => acquisitionPropertyElementsAvailable;
            set
            {
                acquisitionPropertyElementsAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }
        public static bool AcquisitionPropertyAvailable_AcquisitionMode
        {
            get => acquisitionPropertyAcquisitionModeAvailable;
            set
            {
                acquisitionPropertyAcquisitionModeAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }
        public static bool AcquisitionPropertyAvailable_XRaySpacing
        {
            get => acquisitionPropertyXRaySpacingAvailable;
            set
            {
                acquisitionPropertyXRaySpacingAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }
        public static bool AcquisitionPropertyAvailable_GrainSize
        {
            get => acquisitionPropertyGrainSizeAvailable;
            set
            {
                acquisitionPropertyGrainSizeAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }
        public static bool AcquisitionPropertyAvailable_BseThreshold
        {
            get => acquisitionPropertyBseThresholdAvailable;
            set
            {
                acquisitionPropertyBseThresholdAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }
        public static bool AcquisitionPropertyAvailable_TileImageHfw
        {
            get => acquisitionPropertyTileImageHfwAvailable;
            set
            {
                acquisitionPropertyTileImageHfwAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }

        public static bool AcquisitionPropertyAvailable_SystemType
        {
            get => acquisitionPropertySystemTypeAvailable;
            set
            {
                acquisitionPropertySystemTypeAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }

        public static bool AcquisitionPropertyAvailable_ProcessingRecipe
        {
            get => acquisitionPropertyProcessingRecipeAvailable;
            set
            {
                acquisitionPropertyProcessingRecipeAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }

        public static bool AcquisitionPropertyAvailable_BseDwellTime
        {
            get => acquisitionPropertyBseDwellTimeAvailable;
            set
            {
                acquisitionPropertyBseDwellTimeAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }

        public static bool AcquisitionPropertyAvailable_BseHighVoltage
        {
            get => acquisitionPropertyBseHighVoltageAvailable;
            set
            {
                acquisitionPropertyBseHighVoltageAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }

        public static bool AcquisitionPropertyAvailable_ExternalDatasetId
        {
            get => acquisitionPropertyExternalDatasetIdAvailable;
            set
            {
                acquisitionPropertyExternalDatasetIdAvailable = value;
                fenvazaSerializationService.SaveAvailableAcquisitionProperties();
            }
        }

        /// <summary>
        /// GetDirectoryName returns null for a root path, which fails here with
        /// InvalidOperationException; because this runs from a static initializer, it surfaces as a
        /// TypeInitializationException on the first use of Settings.
        /// </summary>
        private static string GetExecutingDir() => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
            ?? throw new InvalidOperationException("missing assembly location");

        /// <summary>
        /// Reads _defaultSimulatedImagePath, so it depends on that field being initialized first.
        /// </summary>
        private static bool DefaultSimulatedImagePathExists() => File.Exists(_defaultSimulatedImagePath);
    }
}
