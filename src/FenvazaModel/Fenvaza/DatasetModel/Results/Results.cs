/*
 * Holds a dataset's channels, their metadata and the images acquired per channel, and raises
 * events when channels are added or cleared and when a newest image is set. The dataset fills it
 * by adding channels and then assigning the per-channel image dictionary and the latest image.
 */
namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.Results
{
    using Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Interface.Dataset;
    using Interface.Dataset.Results;

    public class Results : IResults
    {
        public IEnumerable<Guid> ChannelList
        {
            get => channels;
            // The assigned sequence is copied into a new list, so later changes to the source do
            // not reach it.
            set => channels = value.ToList();
        }

        public IImageResult ImageResult
        {
            get => imageResult;
            set
            {
                imageResult = value;
                // Every assignment raises ImageResultAvailable with the new image, even when it is
                // null.
                ImageResultAvailable?.Invoke(this,imageResult);
            }
        }
        public event EventHandler ChannelListChanged;

        protected IAcquisitionSimulatorService AcquisitionSimulatorService =>
            ServiceLocator.Current.GetService<IAcquisitionSimulatorService>();
        
        List<Guid> channels = new List<Guid>();
        private IImageResult imageResult;

        public Dictionary<Guid, IEnumerable<IImageResult>>
            ImageResultsByChannelId { get; set; } = new Dictionary<Guid, IEnumerable<IImageResult>>();

        public Dictionary<Guid, IChannelMetadata> ChannelMetadaByChannelId { get; set; } =
            new Dictionary<Guid, IChannelMetadata>();

        public List<IResultFile> ExtraFiles { get; } = new List<IResultFile>();
        [System.Runtime.Serialization.IgnoreDataMember]
        public IEnumerable<IChannelGroup> ChannelGroupList { get; } = new List<IChannelGroup>();

        /// <summary>
        /// Looks through each channel's images in dictionary order and returns the first image with
        /// the given id, or null when no channel has it.
        /// </summary>
        public IImageResult GetImageResult(Guid imageResultId)
        {
            foreach (var channelList in ImageResultsByChannelId.Values)
            {
                var imageResult = channelList.FirstOrDefault(imgResult => imgResult.Id == imageResultId);

                if (imageResult != null)
                {
                    return imageResult;
                }
            }

            return null;
        }

        public event EventHandler<IImageResult> ImageResultAvailable;

        /// <summary>
        /// A channel id that is already present is ignored, so no metadata is overwritten and no
        /// event is raised.
        /// </summary>
        public void AddChannel(Guid channelId, IChannelMetadata channelMetaData)
        {
            if (channels.Contains(channelId))
            {
                return;
            }

            channels.Add(channelId);
            ChannelMetadaByChannelId[channelId] = channelMetaData;
            ChannelListChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only the id list is emptied; the metadata and image dictionaries are left as they are.
        /// </summary>
        public void ClearChannels()
        {
            channels.Clear();
            ChannelListChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
