/*
 * Tests the simulator's dataset on the plug-in's own services. It covers validation hints that
 * block acquisition, clamping of the BSE threshold, what Setup answers and how it affects other
 * datasets, per-channel acquisition output, stopping, the reporter's estimated-time input and its
 * channel count. Each test starts from the fixture's dataset with no setup delay and a 5 ms
 * estimated time, so acquisitions finish quickly. Several tests hook StateChanged handlers that
 * act in the middle of an acquisition, which works because Acquire raises those events before it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel;
using Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
using NUnit.Framework;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel
{
	[TestFixture]
	public class DatasetServicesTests : SimulatorServicesTests
	{
		[Test]
		public void InvalidParameterBlocksAcquisitionWithItsHintUntilValidAgain()
		{
			// Setting up first leaves the parameters as the only thing that blocks acquisition, so
			// the later IsTrue on CanAcquire proves the hints were cleared.
			dataset.Setup();
			var parameters = dataset.Parameters;

			parameters.DwellTime.Value = 5;
			// Ten named elements plus a null one make eleven entries, so the count limit and the
			// missing-name hint are both expected at once.
			parameters.Elements.SetElements(Enumerable.Repeat("Fe", 10).Append(null).ToList());
			parameters.AcquisitionMode.Value = "Spiral";

			// CanAcquireHint gathers the hint of every failing parameter, so all four messages are
			// looked for in the one string.
			Assert.IsFalse(dataset.CanAcquire);
			StringAssert.Contains("Dwell time must be smaller than 1s", dataset.CanAcquireHint);
			StringAssert.Contains("Simulator only supports up to 10 elements.", dataset.CanAcquireHint);
			StringAssert.Contains("An element needs a name", dataset.CanAcquireHint);
			StringAssert.Contains("Invalid acquisition mode", dataset.CanAcquireHint);

			// 0.008 s is under the 1 s limit, two named elements are within ten, and centroid is
			// an accepted mode where Spiral was not.
			parameters.DwellTime.Value = 0.008;
			parameters.Elements.SetElements(new List<string> { "Fe", "O" });
			parameters.AcquisitionMode.Value = "centroid";

			Assert.IsTrue(dataset.CanAcquire);
			Assert.IsTrue(parameters.IsValid);
		}

		[Test]
		public void BseThresholdIsClampedBetweenZeroAndOne()
		{
			var bseThreshold = dataset.Parameters.BseThreshold;

			// Values outside 0 to 1 are clamped when set rather than flagged, which is why IsValid
			// stays true after a negative value.
			bseThreshold.Value = 1.5;
			Assert.AreEqual(1, bseThreshold.Value);

			bseThreshold.Value = -0.5;
			Assert.AreEqual(0, bseThreshold.Value);
			Assert.IsTrue(bseThreshold.IsValid);
		}

		[Test]
		public void SetupAnswersFieldWidthAndImageResolutionAndOtherDatasetsGoBackToDefined()
		{
			// The second dataset finishes its own Setup before the fixture's dataset is set up,
			// yet it is expected back at SetupDefined afterwards.
			var other = fenvaza.CreateDataset(null);
			((Dataset)other).SetupTimeDelayInSeconds = TimeSpan.Zero;
			other.Setup();

			var setupResults = dataset.Setup();

			// Expected answers with the simulator settings the fixture leaves untouched: 1 m field
			// width and a 512 by 512 image.
			Assert.AreEqual(1, setupResults.ImageHorizontalFieldWidthMeters);
			Assert.AreEqual(512, setupResults.ResolutionWidth);
			Assert.AreEqual(512, setupResults.ResolutionHeight);
			Assert.AreEqual(SetupState.SetupFinished, dataset.State);
			Assert.AreEqual(SetupState.SetupDefined, other.State);
		}

		[Test]
		public void SetupIsRefusedWhileAnotherDatasetAcquires()
		{
			var other = fenvaza.CreateDataset(null);
			var acquisitionService = ServiceLocator.Current.GetService<IAcquisitionSimulatorService>();
			ISetupResults setupResults = null;
			// The handler runs inside Acquire whenever the simulator service changes state, and it
			// tries to set up the other dataset once the service reports acquiring.
			acquisitionService.StateChanged += (sender, args) =>
			{
				if (acquisitionService.IsAcquiring())
					setupResults = other.Setup();
			};

			dataset.Acquire(WithInputImages());

			// A refused Setup still returns results, but with no resolution, and leaves the other
			// dataset SetupDefined. A null setupResults here would mean the handler never saw an
			// acquiring state.
			Assert.IsNull(setupResults.ResolutionWidth);
			Assert.AreEqual(SetupState.SetupDefined, other.State);
		}

		[Test]
		public void AcquireCopiesSimulatedImageForEachChannel()
		{
			// WithInputImages with no files passes an empty input list, and Acquire returns the
			// ids of the image results it made.
			var imageResultIds = dataset.Acquire(WithInputImages());

			var results = dataset.Results;
			// Two channels by default, in the order Hydrogen then Oxygen, each with exactly one
			// image whose file exists.
			CollectionAssert.AreEqual(new[] { "Hydrogen", "Oxygen" }, results.ChannelList.Select(id => results.ChannelMetadaByChannelId[id].Name));
			foreach (var channelId in results.ChannelList)
			{
				var imageResult = results.ImageResultsByChannelId[channelId].Single();
				CollectionAssert.Contains(imageResultIds, imageResult.Id);
				FileAssert.Exists(imageResult.ImagePath);
			}
			// After a finished run the reporter is back to Ready with no time left, not left at a
			// finished state.
			Assert.AreEqual(TimeSpan.Zero, dataset.AcquisitionReporter.EstimatedTimeLeft);
			Assert.AreEqual(AcquisitionState.Ready, dataset.AcquisitionReporter.AcquisitionState);
			Assert.IsTrue(dataset.CanAcquire);

			var simulatorResults = (ResultsModel.Results.Results)results;
			var lastImageResult = simulatorResults.ImageResult;
			// Looking up an unknown id gives null and must leave the simulator's ImageResult
			// property as it was.
			Assert.IsNull(results.GetImageResult(Guid.NewGuid()));
			Assert.AreSame(lastImageResult, simulatorResults.ImageResult);

			var firstChannelId = results.ChannelList.First();
			// Clearing and re-adding a single channel leaves ChannelList with just that id.
			simulatorResults.ClearChannels();
			simulatorResults.AddChannel(firstChannelId, results.ChannelMetadaByChannelId[firstChannelId]);
			CollectionAssert.AreEqual(new[] { firstChannelId }, results.ChannelList);
		}

		[Test]
		public void AcquireWithInputImageResizesSimulatedImageToIt()
		{
			Assume.That(RuntimeInformation.ProcessArchitecture, Is.EqualTo(Architecture.X64), "OpenCV's runtime package is for linux-x64 only");
			var inputImage = Path.GetFullPath("input.png");
			// A 64 by 32 input image, so the acquired images can be checked against a size that
			// differs from 512 by 512.
			using (var bitmap = new Bitmap(64, 32))
				bitmap.Save(inputImage, ImageFormat.Png);

			dataset.Acquire(WithInputImages(inputImage));

			// Every channel's single image is expected at the input's 64 by 32 size.
			foreach (var imageResults in dataset.Results.ImageResultsByChannelId.Values)
			{
				using (var image = Image.FromFile(imageResults.Single().ImagePath))
					Assert.AreEqual(new Size(64, 32), image.Size);
			}
		}

		[Test]
		public void StopDuringAcquisitionLeavesNoImageResults()
		{
			((AcquisitionReporter)dataset.AcquisitionReporter).EstimatedTime = TimeSpan.FromSeconds(10);
			// With ten seconds estimated, the run lasts long enough for this handler to stop it as
			// soon as the reporter turns Acquiring.
			dataset.AcquisitionReporter.StateChanged += (sender, args) =>
			{
				if (dataset.AcquisitionReporter.AcquisitionState == AcquisitionState.Acquiring)
					dataset.Stop();
			};

			dataset.Acquire(WithInputImages());

			// A stopped run ends Stopped rather than Ready, keeps no image results, and still lets
			// the dataset acquire again.
			Assert.AreEqual(AcquisitionState.Stopped, dataset.AcquisitionReporter.AcquisitionState);
			Assert.AreEqual(0, dataset.Results.ImageResultsByChannelId.Count);
			Assert.IsTrue(dataset.CanAcquire);

			var other = fenvaza.CreateDataset(null);
			var otherReporter = (AcquisitionReporter)other.AcquisitionReporter;
			otherReporter.EstimatedTime = TimeSpan.FromMilliseconds(5);
			other.Acquire(WithInputImages());
			// The other dataset's run must not touch this reporter, whose time left stays at the
			// ten seconds of the stopped run.
			Assert.AreEqual(TimeSpan.FromSeconds(10), dataset.AcquisitionReporter.EstimatedTimeLeft);

			// The shared service is stopped while idle. The following 200 ms run must still
			// complete, shown by zero time left, since a stopped run keeps its time left as seen
			// above.
			ServiceLocator.Current.GetService<IAcquisitionSimulatorService>().Stop();
			otherReporter.EstimatedTime = TimeSpan.FromMilliseconds(200);
			other.Acquire(WithInputImages());
			Assert.AreEqual(TimeSpan.Zero, otherReporter.EstimatedTimeLeft);
		}

		[Test]
		public void EstimatedTimeInputSetsEstimatedTimeAndRefusesBadFormat()
		{
			var reporter = (AcquisitionReporter)dataset.AcquisitionReporter;

			// The input is parsed as a TimeSpan string. An unparsable value throws
			// ValidationException and leaves both the input text and EstimatedTime unchanged.
			reporter.EstimatedTimeInput = "00:00:01";
			Assert.AreEqual(TimeSpan.FromSeconds(1), reporter.EstimatedTime);

			Assert.Throws<ValidationException>(() => reporter.EstimatedTimeInput = "soon");
			Assert.AreEqual("00:00:01", reporter.EstimatedTimeInput);
			Assert.AreEqual(TimeSpan.FromSeconds(1), reporter.EstimatedTime);
		}

		[Test]
		public void NumberOfChannelsAddsOrTrimsAcquiredChannels()
		{
			var reporter = (AcquisitionReporter)dataset.AcquisitionReporter;
			var results = dataset.Results;
			dataset.Acquire(WithInputImages());

			// Image counts per channel: the first run gives 1,1, three channels give 2,2,1, and
			// one channel gives 3,2,1. A smaller count acquires only the first channels and keeps
			// the rest with their images.
			reporter.NumberOfChannels = 3;
			dataset.Acquire(WithInputImages());
			reporter.NumberOfChannels = 1;
			dataset.Acquire(WithInputImages());

			Assert.AreEqual("Lithium", results.ChannelMetadaByChannelId[results.ChannelList.Last()].Name);
			CollectionAssert.AreEqual(new[] { 3, 2, 1 }, results.ChannelList.Select(id => results.ImageResultsByChannelId[id].Count()));

			reporter.NumberOfChannels = 3;
			dataset.Acquire(WithInputImages());

			// Three channels again add one image to each: 4,3,2.
			CollectionAssert.AreEqual(new[] { 4, 3, 2 }, results.ChannelList.Select(id => results.ImageResultsByChannelId[id].Count()));

			reporter.NumberOfChannels = 1;
			dataset.Acquire(WithInputImages());
			reporter.NumberOfChannels = 4;
			dataset.Acquire(WithInputImages());

			// One channel makes 5,3,2, then four channels add a fourth channel with its first
			// image: 6,4,3,1.
			CollectionAssert.AreEqual(new[] { 6, 4, 3, 1 }, results.ChannelList.Select(id => results.ImageResultsByChannelId[id].Count()));

			// The last channel's name is expected to change to Hydrogen without any further
			// Acquire.
			reporter.NumberOfChannels = 21;

			Assert.AreEqual("Hydrogen", results.ChannelMetadaByChannelId[results.ChannelList.Last()].Name);
		}

		[Test]
		public void ResetReturnsDatasetToSetupDefined()
		{
			dataset.Setup();

			// Reset undoes Setup, so CanAcquire turns false again.
			dataset.Reset();

			Assert.AreEqual(SetupState.SetupDefined, dataset.State);
			Assert.IsFalse(dataset.CanAcquire);
		}
	}
}
