/*
 * Holds simulator settings as plain get/set properties with no logic, in a shape suited to
 * serialization. They cover the simulated image source, resolution, field width, dataset parameter
 * support and per-property acquisition availability.
 */
namespace Fenvaza.Simulator {
    public class SimulatorSettingsSerialized {
        public string SimulatedImageFilePath { get; set; }

        public int ResolutionHeight { get; set; }

        public int ResolutionWidth { get; set; }

        public double HorizontalFieldWidth { get; set; }

        public bool SupportsDatasetParameters { get; set; }

        /// <summary>
        /// There is one availability flag per acquisition property, and each one is false until it
        /// is set.
        /// </summary>
        public bool AcquisitionPropertyAvailable_DwellTime { get; set; }
        public bool AcquisitionPropertyAvailable_Elements { get; set; }
        public bool AcquisitionPropertyAvailable_AcquisitionMode { get; set; }
        public bool AcquisitionPropertyAvailable_XRaySpacing { get; set; }
        public bool AcquisitionPropertyAvailable_GrainSize { get; set; }
        public bool AcquisitionPropertyAvailable_BseThreshold { get; set; }
        public bool AcquisitionPropertyAvailable_TileImageHfw { get; set; }
    }
}
