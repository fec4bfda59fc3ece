/*
 * Saves and restores the simulator's state as XML with DataContractSerializer: the datasets, About
 * and HealthCheck from the current Fenvaza model, plus the simulator Settings. UpdateFenvazaState
 * must supply the model before any load or save, because both paths cast CurrentFenvaza to the
 * concrete Fenvaza class. Every Save method builds a complete snapshot through
 * GetSettingsSerializedData and rewrites the whole settings file. LoadData reads the file back,
 * appends its datasets to the model and applies the stored settings that pass their checks. Both
 * directions switch the current thread to the invariant culture for the duration of the call.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using Fenvaza.Interface;
using Fenvaza.Simulator.FenvazaModel.Fenvaza;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.AboutModel;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.HealthCheckModel;
using Fenvaza.Simulator.SimulatorSettings.Dataset;

namespace Fenvaza.Simulator.Services.FenvazaSerializationService
{
    public class FenvazaSerializationService : IFenvazaSerializationService
    {
        /// <summary>
        /// Both paths are resolved against the working directory when the instance or the type is
        /// initialised, not when the files are used. The dataset ids file is only ever deleted in
        /// this class.
        /// </summary>
        private readonly string datasetIdsFile = Path.Combine(Directory.GetCurrentDirectory(), @"datasetids.xml");

        private static readonly string fenvazaSettingsFile = Path.Combine(Directory.GetCurrentDirectory(),
            @"fdisettings.xml");

        /// <summary>
        /// Must run before LoadData or any Save method, since they all read CurrentFenvaza.
        /// </summary>
        public void UpdateFenvazaState(IFenvaza fenvaza)
        {
            CurrentFenvaza = fenvaza;
        }

        public IFenvaza CurrentFenvaza { get; private set; }

        /// <summary>
        /// Only the settings file counts as previous data.
        /// </summary>
        public bool IsPreviousDataExist()
        {
            return File.Exists(fenvazaSettingsFile);
        }

        /// <summary>
        /// Deletes whichever of the two files exist; a missing file is not an error.
        /// </summary>
        public void RemoveData()
        {
            if (File.Exists(fenvazaSettingsFile))
                File.Delete(fenvazaSettingsFile);
            if (File.Exists(datasetIdsFile))
                File.Delete(datasetIdsFile);
        }

        /// <summary>
        /// FileMode.Open throws when the settings file is missing, so callers can check
        /// IsPreviousDataExist first.
        /// </summary>
        public void LoadData()
        {
            SettingsSerialized data;
            using (Stream s = new FileStream(fenvazaSettingsFile, FileMode.Open))
            {
                // An empty file, which a failed Serialize can leave behind, returns without
                // touching the model or Settings.
                if (s.Length == 0)
                    return;

                data = Deserialize<SettingsSerialized>(s);

                s.Close();
            }

            // Load runs only after the stream is closed, and it needs the non-null object that
            // Deserialize returns for a matching document.
            Load(data);
        }

        /// <summary>
        /// Datasets are appended to the model's existing collections, not replacing them. About and
        /// HealthCheck are overwritten even when the stored values are null.
        /// </summary>
        private void Load(SettingsSerialized data)
        {
            if (data.DatasetsSerialized != null)
            {
                CopyData(data.DatasetsSerialized);
            }

            ((Fenvaza.Simulator.FenvazaModel.Fenvaza.Fenvaza)CurrentFenvaza).HealthCheck = data.HealthCheck;
            ((Fenvaza.Simulator.FenvazaModel.Fenvaza.Fenvaza)CurrentFenvaza).About = data.About;

            // Stored settings apply only when the section is present. The image path is adopted
            // only if it is non-empty and the file still exists, so a moved or deleted image keeps
            // the current path.
            if (data.SimulatorSettingsSerialized != null)
            {
                var filePath = data.SimulatorSettingsSerialized.SimulatedImageFilePath;
                if (Settings.SimulatedImageFilePath != filePath &&
                    !string.IsNullOrEmpty(filePath) &&
                    File.Exists(filePath))
                    Settings.SimulatedImageFilePath = filePath;

                // A stored width of 0 is ignored and keeps the current value; the flags below are
                // copied whenever they differ.
                var hfw = data.SimulatorSettingsSerialized.HorizontalFieldWidth;
                if (Settings.HorizontalFieldWidth != hfw &&
                    hfw != 0)
                    Settings.HorizontalFieldWidth = hfw;

                var supportsParameters = data.SimulatorSettingsSerialized.SupportsDatasetParameters;
                if (Settings.SupportsDatasetParameters != supportsParameters)
                    Settings.SupportsDatasetParameters = supportsParameters;

                var dwellTime = data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_DwellTime;
                if (Settings.AcquisitionPropertyAvailable_DwellTime != dwellTime)
                    Settings.AcquisitionPropertyAvailable_DwellTime = dwellTime;

                var elements = data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_Elements;
                if (Settings.AcquisitionPropertyAvailable_Elements != elements)
                    Settings.AcquisitionPropertyAvailable_Elements = elements;

                var acquisitionMode = data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_AcquisitionMode;
                if (Settings.AcquisitionPropertyAvailable_AcquisitionMode != acquisitionMode)
                    Settings.AcquisitionPropertyAvailable_AcquisitionMode = acquisitionMode;

                var xraySpacing = data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_XRaySpacing;
                if (Settings.AcquisitionPropertyAvailable_XRaySpacing != xraySpacing)
                    Settings.AcquisitionPropertyAvailable_XRaySpacing = xraySpacing;

                var grainSize = data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_GrainSize;
                if (Settings.AcquisitionPropertyAvailable_GrainSize != grainSize)
                    Settings.AcquisitionPropertyAvailable_GrainSize = grainSize;

                var bseThreshold = data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_BseThreshold;
                if (Settings.AcquisitionPropertyAvailable_BseThreshold != bseThreshold)
                    Settings.AcquisitionPropertyAvailable_BseThreshold = bseThreshold;

                var tileHfw = data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_TileImageHfw;
                if (Settings.AcquisitionPropertyAvailable_TileImageHfw != tileHfw)
                    Settings.AcquisitionPropertyAvailable_TileImageHfw = tileHfw;
            }
        }

        /// <summary>
        /// Like the other Save methods, this writes the full snapshot with datasets included, not
        /// just the fields named here.
        /// </summary>
        public void SaveSimulatedImageFilePath()
        {
            var data = GetSettingsSerializedData();
            if (data != null)
            {
                data.SimulatorSettingsSerialized.SimulatedImageFilePath = Settings.SimulatedImageFilePath;
                data.SimulatorSettingsSerialized.ResolutionHeight = Settings.ResolutionHeight;
                data.SimulatorSettingsSerialized.ResolutionWidth = Settings.ResolutionWidth;
            }
            Serialize(data, fenvazaSettingsFile);
        }

        public void SaveHorizontalFieldWidth()
        {
            var data = GetSettingsSerializedData();
            if(data != null)
            {
                data.SimulatorSettingsSerialized.HorizontalFieldWidth = Settings.HorizontalFieldWidth;
            }
            Serialize(data, fenvazaSettingsFile);
        }

        public void SaveSupportsDatasetParameters()
        {
            var data = GetSettingsSerializedData();
            if(data != null)
            {
                data.SimulatorSettingsSerialized.SupportsDatasetParameters = Settings.SupportsDatasetParameters;
            }
            Serialize(data, fenvazaSettingsFile);
        }

        public void SaveAvailableAcquisitionProperties()
        {
            var data = GetSettingsSerializedData();
            if (data != null)
            {
                data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_DwellTime =
                    Settings.AcquisitionPropertyAvailable_DwellTime;
                data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_Elements =
                    Settings.AcquisitionPropertyAvailable_Elements;
                data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_AcquisitionMode =
                    Settings.AcquisitionPropertyAvailable_AcquisitionMode;
                data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_XRaySpacing =
                    Settings.AcquisitionPropertyAvailable_XRaySpacing;
                data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_GrainSize =
                    Settings.AcquisitionPropertyAvailable_GrainSize;
                data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_BseThreshold =
                    Settings.AcquisitionPropertyAvailable_BseThreshold;
                data.SimulatorSettingsSerialized.AcquisitionPropertyAvailable_TileImageHfw =
                    Settings.AcquisitionPropertyAvailable_TileImageHfw;
            }
            Serialize(data, fenvazaSettingsFile);
        }

        /// <summary>
        /// Captures the current model and every Settings value into a new object. About and
        /// HealthCheck must be the concrete About and HealthCheck types, or the casts throw
        /// InvalidCastException.
        /// </summary>
        public SettingsSerialized GetSettingsSerializedData()
        {
            var data = new SettingsSerialized
            {
                About = (About)CurrentFenvaza.About,
                HealthCheck = (HealthCheck)CurrentFenvaza.HealthCheck,
                SimulatorSettingsSerialized = new SimulatorSettingsSerialized
                {
                    SimulatedImageFilePath = Settings.SimulatedImageFilePath,
                    ResolutionHeight = Settings.ResolutionHeight,
                    ResolutionWidth = Settings.ResolutionWidth,
                    HorizontalFieldWidth = Settings.HorizontalFieldWidth,
                    SupportsDatasetParameters = Settings.SupportsDatasetParameters,
                    AcquisitionPropertyAvailable_DwellTime = Settings.AcquisitionPropertyAvailable_DwellTime,
                    AcquisitionPropertyAvailable_Elements = Settings.AcquisitionPropertyAvailable_Elements,
                    AcquisitionPropertyAvailable_AcquisitionMode = Settings.AcquisitionPropertyAvailable_AcquisitionMode,
                    AcquisitionPropertyAvailable_XRaySpacing = Settings.AcquisitionPropertyAvailable_XRaySpacing,
                    AcquisitionPropertyAvailable_GrainSize = Settings.AcquisitionPropertyAvailable_GrainSize,
                    AcquisitionPropertyAvailable_BseThreshold = Settings.AcquisitionPropertyAvailable_BseThreshold,
                    AcquisitionPropertyAvailable_TileImageHfw = Settings.AcquisitionPropertyAvailable_TileImageHfw
                }
            };

            var datasets = new System.Collections.Generic.List<DatasetSerialized>();

            // Each dataset is converted through DatasetSerialized.CopyFromDataset and kept in
            // model order, so CopyData restores the same order.
            foreach (var dataset in ((Fenvaza.Simulator.FenvazaModel.Fenvaza.Fenvaza)CurrentFenvaza).Datasets)
            {
                var datasetSerialized = new DatasetSerialized();
                datasetSerialized.CopyFromDataset(dataset);
                datasets.Add(datasetSerialized);
            }

            data.DatasetsSerialized = datasets;

            return data;
        }
        
        /// <summary>
        /// Writes the same full snapshot used by the narrower Save methods.
        /// </summary>
        public void SaveData()
        {
            var data = GetSettingsSerializedData();
            Serialize(data, fenvazaSettingsFile);
        }

        /// <summary>
        /// FileMode.Create truncates the target before writing, and any serializer exception is
        /// logged instead of thrown, so a failed save can leave an empty or partial file. The
        /// finally block restores the culture and closes the stream on every path.
        /// </summary>
        private void Serialize(object data, string path)
        {
            var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
            var thread = Thread.CurrentThread;
            var backupCulture = thread.CurrentCulture;
            thread.CurrentCulture = CultureInfo.InvariantCulture;

            try
            {
                // The serializer is built from the runtime type, so saving a SettingsSerialized
                // produces the root element that Deserialize of SettingsSerialized accepts.
                var serializer = new DataContractSerializer(data.GetType());
                using (XmlWriter w = XmlWriter.Create(fileStream))
                {
                    serializer.WriteObject(w, data);
                    w.Close();
                }
            }
            catch (Exception ex)
            {
                Fenvaza.Simulator.FenvazaModel.Fenvaza.Fenvaza.Logger?.LogError(ex.Message, ex);
            }
            finally
            {
                thread.CurrentCulture = backupCulture;

                fileStream.Close();
            }
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, when the root element does not
        /// match T's data contract or the object read is not a T. Unlike Serialize, errors
        /// propagate to the caller, and only the culture is restored.
        /// </summary>
        private T Deserialize<T>(Stream s)
        {
            var thread = Thread.CurrentThread;
            var backupCulture = thread.CurrentCulture;
            thread.CurrentCulture = CultureInfo.InvariantCulture;

            try
            {
                T deserializedObject = default;

                var serializer = new DataContractSerializer(typeof(T));
                // A new XmlDictionaryReaderQuotas carries the default reader limits, so very large
                // string or array content in the file can make ReadObject throw.
                var reader = XmlDictionaryReader.CreateTextReader(s, new XmlDictionaryReaderQuotas());
                var isStartObject = serializer.IsStartObject(reader);

                if (!isStartObject)
                {
                    return deserializedObject;
                }

                var deserializedObjectTemp = serializer.ReadObject(reader);

                if (deserializedObjectTemp is T temp)
                    deserializedObject = temp;

                return deserializedObject;
            }
            finally
            {
                thread.CurrentCulture = backupCulture;
            }
        }

        /// <summary>
        /// Each stored dataset becomes a model Dataset added to Datasets, with a DatasetViewModel
        /// wrapper added to DatasetsList, so both lists grow together in the same order.
        /// </summary>
        private void CopyData(System.Collections.Generic.List<DatasetSerialized> datasets)
        {
            foreach (var datasetSerialized in datasets)
            {
                var dataset = new Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Dataset(datasetSerialized);
                ((Fenvaza.Simulator.FenvazaModel.Fenvaza.Fenvaza)CurrentFenvaza).Datasets.Add(dataset);
                ((Fenvaza.Simulator.FenvazaModel.Fenvaza.Fenvaza)CurrentFenvaza).DatasetsList.Add(new DatasetViewModel(dataset));
            }
        }
    }
}
