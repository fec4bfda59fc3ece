/*
 * Gathers twelve dataset parameters into one serializable set and ties their events to a set-wide
 * validity flag and a per-type error list. The constructor creates each parameter, subscribes to
 * its events and adds it to the parameters list. Deserialization skips the constructor, so
 * OnDeserialized rebuilds the list and the error dictionary and subscribes again. Hint changes
 * keep validationErrors matched to each parameter's current hint. Validity changes only forward
 * ParametersAreValidChanged, and IsValid is recomputed on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;


namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    /// <summary>
    /// Class that represents a collections for Results Dataset parameters.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(SimulatorDataSetParameterDwellTime))]
    [KnownType(typeof(SimulatorDataSetParameterElements))]
    [KnownType(typeof(SimulatorDataSetParameterAcquisitionMode))]
    [KnownType(typeof(SimulatorDataSetParameterXRaySpacing))]
    [KnownType(typeof(SimulatorDataSetParameterGrainSize))]
    public class SimulatorDataSetParameters : IDataSetParameters
    {
        /// <summary>
        /// The underlying dwell time parameter.
        /// </summary>
        [DataMember]
        private SimulatorDataSetParameterDwellTime dwellTime;
        /// <summary>
        /// Each property exposes the concrete parameter field through its interface type, so
        /// callers change values through these and the handlers below react.
        /// </summary>
        public IDwellTime DwellTime => dwellTime;

        [DataMember]
        private SimulatorDataSetParameterElements elements;
        public IElements Elements => elements;

        [DataMember]
        private SimulatorDataSetParameterAcquisitionMode acquisitionMode;
        public IAcquisitionMode AcquisitionMode => acquisitionMode;

        [DataMember]
        private SimulatorDataSetParameterXRaySpacing xraySpacing;
        public IXRaySpacing XRaySpacing => xraySpacing;

        [DataMember]
        private SimulatorDataSetParameterGrainSize grainSize;        
        public IGrainSize GrainSize => grainSize;

        [DataMember]
        private SimulatorDataSetParameterBseThreshold bseThreshold;
        public IBseThreshold BseThreshold => bseThreshold;

        [DataMember]
        private SimulatorDataSetParameterTileImageHfw tileImageHfw;
        public ITileImageHFW TileImageHfw => tileImageHfw;

        [DataMember] 
        private SimulatorDataSetParameterSystemType systemInfo;
        public ISystemType SystemType => systemInfo;

        [DataMember] 
        private SimulatorDataSetParameterProcessingRecipe processingRecipe;
        public IProcessingRecipe ProcessingRecipe => processingRecipe;

        [DataMember] 
        private SimulatorDataSetParameterBseDwellTime bseDwellTime;
        public IBseDwellTime BseDwellTime => bseDwellTime;

        [DataMember] 
        private SimulatorDataSetParameterBseHighVoltage bseHighVoltage;
        public IBseHighVoltage BseHighVoltage => bseHighVoltage;


        [DataMember]
        private SimulatorDataSetParameterExternalDatasetId externalDatasetId;
        public IExternalDatasetId ExternalDatasetId => externalDatasetId;

        /// <summary>
        ///  Gets a value indicating whether these instances are valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid => parameters.Where(p => p.IsAvailable).All(p => p.IsValid);
        
        /// <summary>
        /// Copying data set parameters is not supported by the Simulator.
        /// </summary>
        /// <param name="datasetParameters">The data set parameters.</param>
        /// <exception cref="NotImplementedException"></exception>
        public void CopyFrom(IDataSetParameters datasetParameters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds a new list from the dictionary on each read, one hint per parameter type. The
        /// order follows dictionary enumeration and is not guaranteed to match registration order.
        /// </summary>
        public List<string> ValidationErrors => validationErrors.Values.ToList();

        /// <summary>
        /// Occurs when the the validity of the parameters has changed.
        /// </summary>
        public event EventHandler ParametersAreValidChanged;

        /// <summary>
        /// IsValid filters this list to available parameters. It is not a data member, so it must
        /// be rebuilt after deserialization.
        /// </summary>
        private List<IDataSetParameter> parameters = new List<IDataSetParameter>();
        /// <summary>
        /// Keyed by the parameter's runtime type, so each parameter class has at most one hint.
        /// Hints are kept whether or not a parameter is available, unlike IsValid, which ignores
        /// unavailable ones.
        /// </summary>
        private Dictionary<Type, string> validationErrors = new Dictionary<Type, string>();

        public SimulatorDataSetParameters()
        {
            // Handlers are attached only after each parameter's own constructor has set its hint
            // and validity. So validationErrors starts empty and fills only on later hint changes.
            dwellTime = new SimulatorDataSetParameterDwellTime();
            dwellTime.IsValidChanged += ParameterOnIsValidChanged;
            dwellTime.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(dwellTime);

            elements = new SimulatorDataSetParameterElements();
            elements.IsValidChanged += ParameterOnIsValidChanged;
            elements.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(elements);

            acquisitionMode = new SimulatorDataSetParameterAcquisitionMode();
            acquisitionMode.IsValidChanged += ParameterOnIsValidChanged;
            acquisitionMode.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(acquisitionMode);

            xraySpacing = new SimulatorDataSetParameterXRaySpacing();
            xraySpacing.IsValidChanged += ParameterOnIsValidChanged;
            xraySpacing.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(xraySpacing);

            grainSize = new SimulatorDataSetParameterGrainSize();
            grainSize.IsValidChanged += ParameterOnIsValidChanged;
            grainSize.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(grainSize);

            bseThreshold = new SimulatorDataSetParameterBseThreshold();
            bseThreshold.IsValidChanged += ParameterOnIsValidChanged;
            bseThreshold.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(bseThreshold);

            tileImageHfw = new SimulatorDataSetParameterTileImageHfw();
            tileImageHfw.IsValidChanged += ParameterOnIsValidChanged;
            tileImageHfw.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(tileImageHfw);

            systemInfo = new SimulatorDataSetParameterSystemType();
            systemInfo.IsValidChanged += ParameterOnIsValidChanged;
            systemInfo.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(systemInfo);

            processingRecipe = new SimulatorDataSetParameterProcessingRecipe();
            processingRecipe.IsValidChanged += ParameterOnIsValidChanged;
            processingRecipe.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(processingRecipe);

            externalDatasetId = new SimulatorDataSetParameterExternalDatasetId();
            externalDatasetId.IsValidChanged += ParameterOnIsValidChanged;
            externalDatasetId.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(externalDatasetId);

            
            bseDwellTime = new SimulatorDataSetParameterBseDwellTime();
            bseDwellTime.IsValidChanged += ParameterOnIsValidChanged;
            bseDwellTime.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(bseDwellTime);

                        
            bseHighVoltage = new SimulatorDataSetParameterBseHighVoltage();
            bseHighVoltage.IsValidChanged += ParameterOnIsValidChanged;
            bseHighVoltage.IsValidHintChanged += ParameterOnIsValidHintChanged;
            parameters.Add(bseHighVoltage);

        }

        /// <summary>
        /// DataContractSerializer builds the object without running the constructor or field
        /// initializers. So parameters and validationErrors are unset until this method rebuilds
        /// them.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // The list is rebuilt from the deserialized fields. Every field must have come back
            // non-null, since each one is subscribed to below.
            parameters = new List<IDataSetParameter>
            {
                dwellTime, elements, acquisitionMode, xraySpacing, grainSize, bseThreshold, tileImageHfw,
                systemInfo, processingRecipe, externalDatasetId, bseDwellTime, bseHighVoltage
            };
            validationErrors = new Dictionary<Type, string>();
            foreach (SimulatorDataSetParameter parameter in parameters)
            {
                parameter.IsValidChanged += ParameterOnIsValidChanged;
                parameter.IsValidHintChanged += ParameterOnIsValidHintChanged;
                // Calling the handler directly copies each stored hint into validationErrors,
                // because restoring the hint fields raises no events. For example, a dwell time
                // saved as 5 reappears in ValidationErrors with "Dwell time must be smaller than
                // 1s" right after loading. ParametersAreValidChanged is not raised here.
                ParameterOnIsValidHintChanged(parameter, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Mirrors one parameter's hint into validationErrors. A null or empty hint removes the
        /// entry for that type; any other hint adds or overwrites it.
        /// </summary>
        void ParameterOnIsValidHintChanged(object sender, EventArgs e)
        {
            // The sender must implement IDataSetParameter, otherwise this cast throws.
            var simulatorDataSetParameter = (IDataSetParameter)sender;

            if (string.IsNullOrEmpty(simulatorDataSetParameter.IsValidHint))
            {
                if (validationErrors.ContainsKey(simulatorDataSetParameter.GetType()))
                {
                    validationErrors.Remove(simulatorDataSetParameter.GetType());
                }

                return;
            }

            // Add throws on an existing key, so a new type is added here and an existing one is
            // overwritten below.
            if (!validationErrors.ContainsKey(simulatorDataSetParameter.GetType()))
            {
                validationErrors.Add(simulatorDataSetParameter.GetType(), simulatorDataSetParameter.IsValidHint);
                return;
            }

            validationErrors[simulatorDataSetParameter.GetType()] = simulatorDataSetParameter.IsValidHint;
        }

        /// <summary>
        /// This only forwards a notification, and listeners read IsValid to learn the new state.
        /// For example, setting DwellTime.Value to 2 first changes the hint, which adds the error,
        /// and then IsValid. So a listener here already sees the new entry in ValidationErrors.
        /// IsAvailableChanged is not subscribed, so availability changes raise no notification from
        /// this class.
        /// </summary>
        void ParameterOnIsValidChanged(object sender, EventArgs e)
        {
            ParametersAreValidChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
