/*
 * Simulates one acquisition dataset: it keeps the setup and acquire flags, their hint texts and
 * the setup state, and raises a change event after every assignment. Calls go through the
 * acquisition simulator service, which is resolved on each use. Acquire sets up the channel list,
 * hands it to the service's Start, and files the returned images per channel into the shared
 * Results object. The reporter's channel count and the parameters' validity feed back through
 * event handlers, and these change which channels are acquired and whether acquiring is allowed.
 */
namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel
{
    using Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using global::Fenvaza.Simulator.Common;
    using Interface.Dataset;
    using Interface.Dataset.AcquisitionReporter;
    using Interface.Dataset.Parameters;
    using Interface.Dataset.Results;
    using AcquisitionReporterModel;
    using Parameters;
    using ResultsModel;
    using ResultsModel.ImageResultModel;
    using ResultsModel.Results;

    /// <summary>
    /// Each property setter below raises its Changed event on every assignment, even when the value
    /// is the same, so listeners must tolerate repeated notifications.
    /// </summary>
    public class Dataset : IDataset
    {
        #region Simulator settings
        /// <summary>
        /// Setup blocks the calling thread for this span, despite the name it is a TimeSpan and
        /// defaults to two seconds.
        /// </summary>
        public TimeSpan SetupTimeDelayInSeconds { get; set; } = TimeSpan.FromSeconds(2);
        #endregion

        public bool CanSetup
        {
            get => canSetup;
            set
            {
                canSetup = value;
                CanSetupChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler CanSetupChanged;

        public string SetupHint
        {
            get => setupHint;
            set
            {
                setupHint = value;
                SetupHintChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler SetupHintChanged;

        public IAcquisitionParameters AcquisitionParameters
        {
            get => acquisitionParameters;
            set
            {
                acquisitionParameters = value;
                AcquisitionParametersChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler AcquisitionParametersChanged;

        public Guid Id { get; }

        /// <summary>
        /// The setter logs, then adjusts hints and flags for the new state, and raises StateChanged
        /// only after those dependent events have fired; states without a case only log and notify.
        /// </summary>
        public SetupState State
        {
            get => state;
            set
            {
                state = value;
                Fenvaza.Logger?.LogInfo($"Dataset with id={Id} setup state changed to {value}");
                switch (State)
                {
                    case SetupState.SetupDefined:
                        // With dataset parameters supported, acquiring is allowed without running
                        // setup first; otherwise the user is pointed to Setup.
                        if (Settings.SupportsDatasetParameters)
                        {
                            CanAcquire = true;
                            SetupHint = string.Empty;
                        }
                        else
                        {
                            CanAcquire = false;
                            SetupHint =
                                "This dataset has not been setup yet. Please press Setup to run setup on the dataset";
                        }

                        break;
                    case SetupState.SetupFinished:
                        SetupHint = "Setup is finished";
                        break;
                    case SetupState.SetupCancelled:
                        SetupHint = "Setup is cancelled";
                        break;

                    case SetupState.SetupInvalid:
                        SetupHint =
                            "Cannot run Setup. The dataset might be invalid or the connection could not be established. Please check dataset settings or connection and try again!";
                        // An invalid setup also turns off Setup itself, and only a later
                        // assignment of CanSetup turns it back on.
                        CanSetup = false;
                        break;
                }
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler StateChanged;
        public bool CanAcquire
        {
            get => canAcquire;
            set
            {
                canAcquire = value;
                CanAcquireChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler CanAcquireChanged;

        public string CanAcquireHint
        {
            get => canAcquireHint;
            set
            {
                canAcquireHint = value;
                CanAcquireHintChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler CanAcquireHintChanged;

        /// <summary>
        /// The concrete reporter and results objects are exposed through their interfaces so the
        /// casts in the restoring constructor match the private fields.
        /// </summary>
        public IAcquisitionReporter AcquisitionReporter => acquisitionReporter;
        public IResults Results => results;

        public IDataSetParameters Parameters { get; private set; }


        public string Workspace { get; }

        private AcquisitionReporter acquisitionReporter = new AcquisitionReporter();
        private Results results = new Results();
        private SetupState state;
        private bool canSetup;
        private string setupHint;
        private bool canAcquire;
        private string canAcquireHint;
        private IAcquisitionParameters acquisitionParameters;
        /// <summary>
        /// Ids of the images returned by the latest successful acquisition;
        /// AddImageResultsToChannels replaces the list on each run.
        /// </summary>
        private List<Guid> imageResultIds = new List<Guid>();

        /// <summary>
        /// Channel ids handed to the service's Start; they are built on first acquisition or
        /// reshaped when the reporter's channel count changes.
        /// </summary>
        private List<Guid> channelsToAcquire = new List<Guid>();

        /// <summary>
        /// Resolved from the service locator on every access, so each use asks the locator again.
        /// </summary>
        protected IAcquisitionSimulatorService AcquisitionSimulatorService =>
            ServiceLocator.Current.GetService<IAcquisitionSimulatorService>();

        /// <summary>
        /// Both this list and the colors list hold ten entries, so one index picks a matching name
        /// and color.
        /// </summary>
        private List<string> elements = new List<string>()
        {
            "Hydrogen", "Oxygen", "Lithium", "Helium", "Sodium", "Bromine", "Zinc", "Tin", "Carbon", "Potassium"
        };

        private List<Color> colors = new List<Color>
        {
            Color.Aquamarine, Color.Brown, Color.Aqua, Color.Beige, Color.Blue, Color.BlueViolet,
            Color.Coral, Color.DarkCyan, Color.DarkGray, Color.Violet
        };

        /// <summary>
        /// Per-channel accumulator of images; it is also assigned to
        /// results.ImageResultsByChannelId, so both refer to the same dictionary after the first
        /// image arrives.
        /// </summary>
        private Dictionary<Guid, IEnumerable<IImageResult>>
            imageResults = new Dictionary<Guid, IEnumerable<IImageResult>>();

        /// <summary>
        /// Restores a dataset from its serialized form; the results, reporter and parameters must
        /// be the concrete simulator types because they are cast.
        /// </summary>
        public Dataset(IDatasetSerialized dataset)
        {
            Id = dataset.Id;
            CanSetup = dataset.CanSetup;
            CanAcquire = dataset.CanAcquire;
            CanAcquireHint = dataset.CanAcquireHint;
            SetupHint = dataset.SetupHint;
            results = (Results) dataset.Results;
            // State is assigned after the flags and hints, so the state setter can overwrite them,
            // e.g. SetupDefined resets CanAcquire and SetupHint from the settings flag.
            State = dataset.State;
            acquisitionReporter = (AcquisitionReporter) dataset.AcquisitionReporter;
            Parameters = dataset.Parameters;

            // A restored dataset with both actions disabled is made usable again: both are enabled
            // and the reporter is set to Ready.
            if (!CanSetup && !CanAcquire)
            {
                CanSetup = true;
                CanAcquire = true;
                CanAcquireHint = "Ready to acquire. Press Acquire to run acquisition";
                acquisitionReporter.AcquisitionState = AcquisitionState.Ready;
                // Remaining time goes back to the full estimate because no acquisition is running.
                acquisitionReporter.EstimatedTimeLeft = acquisitionReporter.EstimatedTime;
            }

            acquisitionReporter.NumberOfChannelsChanged += AcquisitionReporter_NumberOfChannelsChanged;
            AcquisitionSimulatorService.StateChanged += AcquisitionSimulatorService_StateChanged;
            AcquisitionSimulatorService.SetupStateChanged += AcquisitionSimulatorService_SetupStateChanged;
            ((SimulatorDataSetParameters)Parameters).ParametersAreValidChanged += OnDataSetParametersAreValidChanged;
        }

        /// <summary>
        /// Creates a fresh dataset; Initialize sets its flags, subscriptions and empty parameters.
        /// </summary>
        public Dataset(Guid id)
        {
            Id = id;
            Initialize();
        }

        void Initialize()
        {
            CanSetup = true;
            // This hint is always replaced by one of the two branches below.
            SetupHint = "Dataset created successfully. Press Setup to set up dataset";
            if (Settings.SupportsDatasetParameters)
            {
                CanAcquire = true;
                SetupHint = string.Empty;
                CanAcquireHint = string.Empty;
            }
            else
            {
                CanAcquire = false;
                CanAcquireHint =
                    "This dataset has not been setup yet. Please press Setup to run setup on the dataset";
                SetupHint = "This dataset has not been setup yet. Please press Setup to run setup on the dataset";
            }

            acquisitionReporter.NumberOfChannelsChanged += AcquisitionReporter_NumberOfChannelsChanged;
            AcquisitionSimulatorService.StateChanged += AcquisitionSimulatorService_StateChanged;
            AcquisitionSimulatorService.SetupStateChanged += AcquisitionSimulatorService_SetupStateChanged;
            // The handler is attached before the parameters are published, so the first validity
            // change is already seen.
            var parameters = new SimulatorDataSetParameters();
            parameters.ParametersAreValidChanged += OnDataSetParametersAreValidChanged;
            Parameters = parameters;

        }

        /// <summary>
        /// Recomputes acquire permission from the validation errors; with two errors "A" and "B"
        /// the hint becomes "A\nB\n" and CanAcquire ends false. CanAcquire is first set true, so
        /// listeners can see two change events.
        /// </summary>
        private void OnDataSetParametersAreValidChanged(object sender, System.EventArgs e)
        {
            CanAcquireHint = null;
            CanAcquire = true;
            var parameters = (SimulatorDataSetParameters)Parameters;
            if (parameters.ValidationErrors.Count > 0)
            {
                CanAcquire = false;
                string message = "";
                foreach (var validationError in parameters.ValidationErrors)
                {
                    message += validationError + "\n";
                }

                CanAcquireHint = message;
            }
         

        }

        /// <summary>
        /// When the reported setup belongs to this dataset nothing happens; for any other dataset
        /// id, this one falls back to SetupDefined unless it is already there.
        /// </summary>
        private void AcquisitionSimulatorService_SetupStateChanged(object sender, Guid guid)
        {
            if (Id == guid)
            {
                return;
            }

            if (State != SetupState.SetupDefined)
            {
                State = SetupState.SetupDefined;
            }
        }

        /// <summary>
        /// Keeps the channel list in step with the reporter's channel count: it adds named channels
        /// when the count grows, and picks the first ones when it shrinks.
        /// </summary>
        private void AcquisitionReporter_NumberOfChannelsChanged(object sender, global::Fenvaza.Simulator.Common.EventArgs<int> e)
        {
            var numberOfChannels = e.Data;
            if (results.ChannelList.Count() < numberOfChannels)
            {
                // The acquire list starts from all existing channels, and the new ones are added
                // to it below.
                channelsToAcquire = results.ChannelList.ToList();
                var numberOfChannelsToAdd = numberOfChannels - results.ChannelList.Count();
                for (var i = 0; i < numberOfChannelsToAdd; i++)
                {
                    var identifier = Guid.NewGuid();
                    // The name index comes from the current channel count, wrapped into the ten
                    // entries; with 11 channels the next one gets index 1, Oxygen in Brown.
                    var index = results.ChannelList.Count();
                    while (index > elements.Count - 1)
                    {
                        index -= elements.Count;
                    }

                    var channelMetadata = new ChannelMetadata
                        {Name = elements[index], Color = colors[index], IsAdditive = true};
                    results.AddChannel(identifier, channelMetadata);
                    channelsToAcquire.Add(identifier);
                }
            }

            else if (results.ChannelList.Count() >= numberOfChannels)
            {
                channelsToAcquire.Clear();
                for (var i = 0; i < numberOfChannels; i++)
                {
                    channelsToAcquire.Add(results.ChannelList.ToArray()[i]);
                }
            }
        }

        /// <summary>
        /// Mirrors the service's acquisition state into the reporter for this dataset.
        /// </summary>
        private void AcquisitionSimulatorService_StateChanged(object sender, EventArgs e)
        {
            acquisitionReporter.AcquisitionState = AcquisitionSimulatorService.AcquisitionState;
        }

        /// <summary>
        /// Goes through the State setter, so CanAcquire and SetupHint are recomputed for
        /// SetupDefined.
        /// </summary>
        public void Reset()
        {
            State = SetupState.SetupDefined;
        }

        public void Stop()
        {
            // Stop acts only when the service reports that this dataset is the one acquiring;
            // otherwise it only logs.
            if (AcquisitionSimulatorService.IsCurrentDatasetAcquiring(this))
            {
                acquisitionReporter.AcquisitionState = AcquisitionState.Stopped;
                AcquisitionSimulatorService.Stop();
                CanAcquire = true;
                CanSetup = true;
                CanAcquireHint = "Acquisition is stopped. Press Acquire again to re-run acquisition.";
                Fenvaza.Logger?.LogInfo("Acquisition is stopped");
            }
            else
            {
                Fenvaza.Logger?.LogInfo("Current dataset is not acquiring. Stop request was unsuccessful.");
            }
        }

        /// <summary>
        /// Runs setup only when the service is idle; the returned field width and resolution come
        /// from Settings, and SetupResults.Empty (all nulls) is returned when another acquisition
        /// is running.
        /// </summary>
        public ISetupResults Setup()
        {
            if (!AcquisitionSimulatorService.IsAcquiring())
            {
                AcquisitionSimulatorService.Setup(Id);
                //Disable setup button during setup (button will appear disabled until setup is finished)
                CanSetup = false;
                // CanSetup stays false while the thread sleeps, so listeners see setup as busy for
                // SetupTimeDelayInSeconds.
                System.Threading.Thread.Sleep(SetupTimeDelayInSeconds);
                CanSetup = true;
              

                CanAcquire = true;
                State = SetupState.SetupFinished;
                CanAcquireHint = "Ready to acquire. Press Acquire to run acquisition";
                Fenvaza.Logger?.LogInfo("Sending dataset to  set up analytic acquisition");
                return new SetupResults(Settings.HorizontalFieldWidth, Settings.ResolutionWidth, Settings.ResolutionHeight);
            }

            Fenvaza.Logger?.LogInfo("Cannot run setup. Another dataset is acquiring at this time.");
            return SetupResults.Empty;
        }

        public void StartBatchAcquisition()
        {

        }

        public void StopBatchAcquisition()
        {
        }

        /// <summary>
        /// Runs synchronously: it prepares the flags and channels, then returns the image ids
        /// produced by the service's Start.
        /// </summary>
        public List<Guid> Acquire(IAcquisitionParameters acquisitionParameters)
        {
            InitializeAcquisition(acquisitionParameters);

            return Acquiring();
        }

        void InitializeAcquisition(IAcquisitionParameters acquisitionParameters)
        {
            CanAcquireHint = "Acquiring images...";
            acquisitionReporter.Description = "Acquiring...";
            CanSetup = false;
            CanAcquire = false;
            AcquisitionParameters = acquisitionParameters;
            // The time-left handler is removed in Acquiring once Start returns, so the reporter is
            // updated only during this run.
            AcquisitionSimulatorService.EstimatedTimeLeftChanged += AcquisitionSimulatorService_EstimatedTimeLeftChanged;
            SetupChannels();
            Fenvaza.Logger?.LogInfo("Acquiring...");
        }

        /// <summary>
        /// On the first acquisition the channels are built from the reporter's count. When channels
        /// exist but the local cache is empty, as after restoring, the stored images are copied in
        /// so new images are appended to them rather than replacing them.
        /// </summary>
        void SetupChannels()
        {
            if (!results.ChannelList.Any())
            {
                BuildChannelsOnFirstAcquisition();
            }
            else if (imageResults.Count == 0)
            {
                channelsToAcquire = results.ChannelList.ToList();
                foreach (var channelId in results.ImageResultsByChannelId.Keys)
                    imageResults.Add(channelId, results.ImageResultsByChannelId[channelId].ToList());
            }
        }

        private void AcquisitionSimulatorService_EstimatedTimeLeftChanged(object sender, EventArgs e)
        {
            acquisitionReporter.EstimatedTimeLeft = AcquisitionSimulatorService.EstimatedTimeLeft;
        }

        private void NotifyAcquisitionResultsReady()
        {
            CanAcquire = true;
            CanSetup = true;
            CanAcquireHint = "Acquisition is finished";
            acquisitionReporter.Description = "Acquisition is finished. Acquisition results are now available";
            Fenvaza.Logger?.LogInfo("Acquisition is finished. Acquisition results are now available");
        }

        /// <summary>
        /// A null result from Start returns the previous run's ids unchanged and skips the Ready
        /// state and the finished notification.
        /// </summary>
        List<Guid> Acquiring()
        {
            acquisitionReporter.AcquisitionState = AcquisitionState.Acquiring;

            var imageResults = AcquisitionSimulatorService.Start(channelsToAcquire, this, AcquisitionParameters, Parameters);
            AcquisitionSimulatorService.EstimatedTimeLeftChanged -= AcquisitionSimulatorService_EstimatedTimeLeftChanged;
            if (imageResults == null)
            {
                return imageResultIds;
            }
          
            acquisitionReporter.AcquisitionState = AcquisitionState.Ready;
            AddImageResultsToChannels(imageResults);
            NotifyAcquisitionResultsReady();

            return imageResultIds;
        }

        /// <summary>
        /// The id list is replaced rather than cleared, so a list returned earlier keeps the
        /// earlier run's ids.
        /// </summary>
        void AddImageResultsToChannels(IEnumerable<IImageResult> imageResults)
        {
            imageResultIds = new List<Guid>();
            foreach (var imageResult in imageResults)
            {
                AddImageResultToImageResultsByChannelIdList(imageResult);
                imageResultIds.Add(imageResult.Id);
            }
        }

        /// <summary>
        /// Creates one channel per reporter channel count; the index wraps every ten, so channel 13
        /// gets index 3, Helium in Beige.
        /// </summary>
        void BuildChannelsOnFirstAcquisition()
        {
            for (var i = 0; i < acquisitionReporter.NumberOfChannels; i++)
            {
                var identifier = Guid.NewGuid();

                var index = i;
                while (index > elements.Count - 1)
                {
                    index -= elements.Count;
                }

                var channelMetadata = new ChannelMetadata()
                    {Name = elements[index], Color = colors[index], IsAdditive = true};
                results.AddChannel(identifier, channelMetadata);
                channelsToAcquire.Add(identifier);
            }
        }

        /// <summary>
        /// Assigning ImageResult raises ImageResultAvailable once per image, after the image is
        /// already in the per-channel dictionary.
        /// </summary>
        void AddImageResultToImageResultsByChannelIdList(IImageResult imageResult)
        {
            results.ImageResultsByChannelId = AddImageResultToDictionary(imageResult.ChannelId, imageResult);
            results.ImageResult = imageResult;
        }

        /// <summary>
        /// An existing channel's sequence is copied into a new list with the image appended, and
        /// that list replaces the entry, so a sequence read earlier is not changed.
        /// </summary>
        Dictionary<Guid, IEnumerable<IImageResult>> AddImageResultToDictionary(Guid channelId, IImageResult imageResult)
        {
            if (!imageResults.ContainsKey(channelId))
            {
                imageResults.Add(channelId, new List<IImageResult>() {imageResult});
            }
            else
            {
                var imageResultList = imageResults[channelId].ToList();
                imageResultList.Add(imageResult);
                imageResults[channelId] = imageResultList;
            }

            return imageResults;
        }
    }

    /// <summary>
    /// Null values mean the setup supplied no value; UseSystemImageHorizontalFieldWidth is always
    /// true.
    /// </summary>
    public class SetupResults : ISetupResults
    {
        public double? ImageHorizontalFieldWidthMeters { get; }

        public int? ResolutionWidth { get; }
        public int? ResolutionHeight { get; }
        public bool UseSystemImageHorizontalFieldWidth { get; } = true;

        public SetupResults(double? hfw = null, int? resW = null, int? resH = null)
        {
            ImageHorizontalFieldWidthMeters = hfw;
            ResolutionWidth = resW;
            ResolutionHeight = resH;
        }

        /// <summary>
        /// Each access builds a new instance with every value null.
        /// </summary>
        public static SetupResults Empty => new SetupResults();
    }
}
