/*
 * Simulates an acquisition. Start copies the configured simulated image once per requested channel
 * into a simulatorData folder next to the assembly. It then blocks the caller until a 1 ms timer
 * has counted the dataset's estimated time down to zero, or until Stop is called. The timer
 * callback and Stop both release the waiting caller through the shared acquireFinished event. Stop
 * also clears imageResults, so Start then returns null and does not report Completed. When dataset
 * parameters and an input image are given, the source image is first resized to that image's size
 * and stored as a 16-bit single-channel TIFF in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Parameters;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Simulator.FenvazaModel.Fenvaza;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel;
using Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
using OpenCvSharp;

namespace Fenvaza.Simulator.Services.AcquisitionSimulatorService
{
    public class AcquisitionSimulatorService : IAcquisitionSimulatorService
    {
        /// <summary>
        /// Start waits on this event, and TimerCallBack or Stop sets it; Start resets it before
        /// each run so a leftover signal from an earlier Stop cannot end the wait at once.
        /// </summary>
        private readonly AutoResetEvent acquireFinished = new AutoResetEvent(false);
        private TimeSpan estimatedTime;
        private TimeSpan estimatedTimeLeft;
        private AcquisitionState acquisitionState;
        private string imageResultFileName;
        private List<IImageResult> imageResultsList;
        private IEnumerable<IImageResult> imageResults;
        private IDataset currentDataset;
        private Timer timer;
        private IAcquisitionParameters acquisitionParameters;
        private IDataSetParameters datasetParameters;

        private DateTime startTime;
        public event EventHandler<Guid> SetupStateChanged;
        public event EventHandler EstimatedTimeLeftChanged;
        public event EventHandler StateChanged;

        public AcquisitionState AcquisitionState
        {
            get => acquisitionState;
            set
            {
                acquisitionState = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Setting the total also restarts the countdown by copying the value into
        /// EstimatedTimeLeft, which raises EstimatedTimeLeftChanged; Stop uses the stored total to
        /// restore the remaining time.
        /// </summary>
        private TimeSpan EstimatedTime
        {
            get => estimatedTime;
            set
            {
                EstimatedTimeLeft = value;
                estimatedTime = value;
            }
        }

        public TimeSpan EstimatedTimeLeft
        {
            get => estimatedTimeLeft;
            set
            {
                estimatedTimeLeft = value;
                EstimatedTimeLeftChanged?.Invoke(this, EventArgs.Empty);
            }
            }

        /// <summary>
        /// Blocks the calling thread for the whole simulated run. The image files are written
        /// before the timer starts, so the wait only models how long an acquisition takes.
        /// </summary>
        public IEnumerable<IImageResult> Start(List<Guid> channelsToAcquire, IDataset dataset,
            IAcquisitionParameters acquisitionParameters, IDataSetParameters parameters)
        {
            currentDataset = dataset;
            this.acquisitionParameters = acquisitionParameters;
            datasetParameters = parameters;

            EstimatedTime = dataset.AcquisitionReporter.EstimatedTime;

            var interval = TimeSpan.FromMilliseconds(1);

            startTime = DateTime.UtcNow;

            imageResults = GetImageResults(channelsToAcquire, dataset.Results.ChannelMetadaByChannelId,
                dataset.Results.ImageResultsByChannelId);
            acquireFinished.Reset();
            // A zero due time makes the first tick fire at once, and the event is passed as timer
            // state so the callback can signal it.
            timer = new Timer(TimerCallBack, acquireFinished, TimeSpan.Zero, interval);

            AcquisitionState = AcquisitionState.Acquiring;

            // Returns when the countdown reaches zero or when Stop sets the event.
            acquireFinished.WaitOne();

            // Stop nulls imageResults before it signals, so a stopped run returns null and its
            // Stopped state is not overwritten.
            if (imageResults != null)
                AcquisitionState = AcquisitionState.Completed;

            return imageResults;
        }

        /// <summary>
        /// Numbers each new image after the results the channel already has. For example, a channel
        /// with 2 stored results gets acquisitionCount 3, and one with none gets 1. Every channel
        /// must have an entry in channelMetadaByChannelId, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private List<IImageResult> GetImageResults(IEnumerable<Guid> channels, Dictionary<Guid, IChannelMetadata> channelMetadaByChannelId,
            Dictionary<Guid, IEnumerable<IImageResult>> imageResultsByChannelId)
        {
            imageResultsList = new List<IImageResult>();

            foreach (var channel in channels)
            {
                var acquisitionCount = !imageResultsByChannelId.ContainsKey(channel)
                    ? 1
                    : imageResultsByChannelId[channel].Count() + 1;
                var imageResult = GenerateImageResult(channel, channelMetadaByChannelId[channel].Name, acquisitionCount);
                if (imageResult != null)
                    imageResultsList.Add(imageResult);
            }

            return imageResultsList;
        }

        public void Setup(Guid datasetId)
        {
            SetupStateChanged?.Invoke(this, datasetId);
        }

        public bool IsAcquiring()
        {
            return AcquisitionState == AcquisitionState.Acquiring;
        }

        /// <summary>
        /// True only while acquiring, and only when the given dataset has the same Id as the
        /// dataset passed to the running Start.
        /// </summary>
        public bool IsCurrentDatasetAcquiring(IDataset dataset)
        {
            if (currentDataset == null || AcquisitionState != AcquisitionState.Acquiring)
                return false;

            return dataset.Id == currentDataset.Id;
        }

        /// <summary>
        /// Disposing the timer ends the ticks, and setting the event releases the thread blocked in
        /// Start. The remaining time is then restored to the full estimate. If no run has ever
        /// started, no event is set.
        /// </summary>
        public void Stop()
        {
            imageResults = null;
            if (timer != null)
            {
                timer.Dispose();
                acquireFinished.Set();
            }

            EstimatedTimeLeft = EstimatedTime;
            AcquisitionState = AcquisitionState.Stopped;
        }

        /// <summary>
        /// Each tick recomputes the remaining time from the fixed start. With a 5 s estimate, a
        /// tick 3.2 s after start sets 1.8 s. After a tick has pushed the value to zero or below,
        /// the next tick disposes the timer, clamps the value to zero and signals Start. An
        /// estimate of zero ends on the first tick.
        /// </summary>
        private void TimerCallBack(object stateInfo)
        {
            var wait = (AutoResetEvent) stateInfo;
            if (EstimatedTimeLeft > TimeSpan.Zero)
            {
                EstimatedTimeLeft = (startTime + EstimatedTime) - DateTime.UtcNow;
                return;
            }

            timer.Dispose();

            EstimatedTimeLeft = TimeSpan.Zero;
            wait.Set();
        }

        /// <summary>
        /// Builds the path assembly folder\simulatorData\EDS_Image_element_count.tif; for example,
        /// element Fe with count 3 gives EDS_Image_Fe_3.tif. It copies the image there and wraps it
        /// in a result with a fresh Id and the current acquisition parameters.
        /// </summary>
        private IImageResult GenerateImageResult(Guid channelId, string elementName, int acquisitionCount)
        {
            var directoryPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            if (directoryPath == null)
            {
                throw new InvalidOperationException(@"Executing directory is null");
            }

            imageResultFileName = @"EDS_Image_" + elementName + "_" + acquisitionCount + ".tif";
            var newImagePath = Path.Combine(directoryPath + "\\simulatorData\\", imageResultFileName);

            // copy and rename images to match element and acquisition origin. 
            DrawImage(newImagePath);

            var imageResult = new ImageResult
            {
                Id = Guid.NewGuid(),
                ImagePath = newImagePath,
                ChannelId = channelId,
                AcquisitionParameters = acquisitionParameters,
                Metadata = new Dictionary<string, object>()
            };

            imageResult.ExtraFiles.Add(new ResultFile("test file", newImagePath));

            return imageResult;
        }

        /// <summary>
        /// The copy overwrites any existing file of the same name, so repeating an element and
        /// count replaces the earlier image.
        /// </summary>
        private void DrawImage(string newImagePath)
        {
            string imageFullPath = Settings.SimulatedImageFilePath;

            // A scenario that user selects and input that is different than the SimulatedImageFilePath.
            CheckIfDatasetParametersSupported(ref imageFullPath);

            // Directory.CreateDirectory does nothing when the parent folder already exists, so
            // later runs reuse the same folder.
            if (!Directory.Exists(newImagePath))
                Directory.CreateDirectory(Path.GetDirectoryName(newImagePath));

            File.Copy(imageFullPath, newImagePath, true);
        }

        /// <summary>
        /// Runs only when dataset parameters are set and the first input image path is non-empty.
        /// It scales the simulated image to that input image's width and height, for example 1024 x
        /// 768, and writes the result to the temp folder under the simulated image's file name. It
        /// then points imageFullPath there, so DrawImage copies the resized file instead.
        /// </summary>
        private void CheckIfDatasetParametersSupported(ref string imageFullPath)
        {
            if (datasetParameters != null && acquisitionParameters.InputImageFiles.Any() &&
                !string.IsNullOrEmpty(acquisitionParameters.InputImageFiles.First()))
            {
                var generatedImage = Image.FromFile(acquisitionParameters.InputImageFiles.First());
                var simulatedImage = Image.FromFile(imageFullPath);
                var newBmp = ResizeImage(simulatedImage, generatedImage.Width, generatedImage.Height);
                imageFullPath = Path.GetTempPath() + Path.GetFileName(imageFullPath);

                // The TIFF is encoded into memory first and then written to the temp file in one
                // block.
                using (var memory = new MemoryStream())
                {
                    using (var fileStream = new FileStream(imageFullPath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        newBmp.Save(memory, System.Drawing.Imaging.ImageFormat.Tiff);
                        var bytes = memory.ToArray();
                        fileStream.Write(bytes, 0, bytes.Length);
                    }
                }

                // The temp file is rewritten in place so it is 16-bit and single channel before
                // DrawImage copies it.
                ConvertTo16bit1Channel(imageFullPath);

                generatedImage.Dispose();
                simulatedImage.Dispose();
                newBmp.Dispose();
            }
        }

        /// <summary>
        /// Draws the whole source into a width x height bitmap with bicubic sampling. SourceCopy
        /// replaces destination pixels instead of blending them, and the source resolution is kept.
        /// </summary>
        private Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // Mirroring at the edges keeps interpolation from sampling outside the image
                    // and darkening the border pixels.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        private void ConvertTo16bit1Channel(string imagePath)
        {
            // AnyDepth without a colour flag loads the file as one grayscale channel and keeps
            // 16-bit depth if the file has it. ConvertTo then changes the depth without scaling,
            // so an 8-bit value of 200 stays 200.
            var img = Cv2.ImRead(imagePath, ImreadModes.AnyDepth);
            img.ConvertTo(img, MatType.CV_16UC1);
            img.SaveImage(imagePath);
            img.Dispose();
        }
    }
}
