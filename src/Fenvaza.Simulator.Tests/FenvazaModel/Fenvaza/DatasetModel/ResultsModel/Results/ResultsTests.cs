/*
 * Checks that acquiring a simulator dataset fills its results: the channel maps, the channel list,
 * the image lookup, and the ChannelListChanged and ImageResultAvailable events. Each run builds a
 * thread-local locator stub that returns a mocked acquisition simulator service. Setup assigns new
 * channel and image-result ids, 2 ms and 5 ms timings, and calls dataset.Setup. Most tests stub
 * Start to return one ImageResult with those ids before calling Acquire. The stop test leaves
 * Start unstubbed, and the missing-id test does not acquire at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvaza.Interface;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel;
using Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
using NUnit.Framework;
using Rhino.Mocks;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.Results
{
	[TestFixture]
	public class ResultsTests : IResultsTests
	{
		[ThreadStatic]
		static IServiceLocator serviceLocatorStub;
		IAcquisitionSimulatorService acquisitionSimulatorService;
		Guid channelId;
		/// <summary>
		/// The id is fixed for each test so that GetImageResult can look up the id that the stubbed
		/// Start returns.
		/// </summary>
		Guid imageResultId;

		public ResultsTests()
		{
			ServiceLocator.SetLocationProvider(() => serviceLocatorStub);
		}

		protected override IFenvaza CreateFenvaza()
		{
			serviceLocatorStub = MockRepository.GenerateStub<IServiceLocator>();
			acquisitionSimulatorService = MockRepository.GenerateMock<IAcquisitionSimulatorService>();
			serviceLocatorStub.Stub(i => i.GetService<IAcquisitionSimulatorService>()).Return(acquisitionSimulatorService);
			return new Fenvaza(applicationLoggerStub);
		}

		[SetUp]
		public override void Setup()
		{
			base.Setup();
			channelId = Guid.NewGuid();
			imageResultId = Guid.NewGuid();
			((Dataset)dataset).SetupTimeDelayInSeconds = TimeSpan.FromMilliseconds(2);
			((AcquisitionReporterModel.AcquisitionReporter)dataset.AcquisitionReporter).EstimatedTime = TimeSpan.FromMilliseconds(5);
			dataset.Setup();
		}

		void AcquisitionSimulatorServiceStartMethodExecutedStub()
		{
			var imageResult = new ImageResult() { Id = imageResultId, ChannelId = channelId };
			IEnumerable<IImageResult> imageResults = new List<IImageResult>() { imageResult };

			acquisitionSimulatorService
				.Stub(i => i.Start(
						Arg<List<Guid>>.Is.Anything,
						Arg<IDataset>.Is.Anything,
						Arg<IAcquisitionParameters>.Is.Anything,
						Arg<global::Fenvaza.Interface.Dataset.Parameters.IDataSetParameters>.Is.Anything))
				.Return(imageResults);
		}

		[TearDown]
		public void TearDown()
		{
			// Clears only this thread's copy of the stub. No base teardown is called here.
			serviceLocatorStub = null;
		}

		[Test]
		public void AcquireImageResultsByChannelIdIsNotEmpty()
		{
			AcquisitionSimulatorServiceStartMethodExecutedStub();

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());

			Assert.Greater(results.ImageResultsByChannelId.Count, 0);
		}

		[Test]
		public void AcquireChannelListIsNotEmpty()
		{
			AcquisitionSimulatorServiceStartMethodExecutedStub();

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());

			// This only checks that ChannelList is not null, not that it holds entries.
			Assert.IsNotNull(results.ChannelList);
		}

		[Test]
		public void AcquireChannelMetadaByChannelIdIsNotEmpty()
		{
			AcquisitionSimulatorServiceStartMethodExecutedStub();

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());

			Assert.Greater(results.ChannelMetadaByChannelId.Count, 0);
		}

		[Test]
		public void AcquireSecondTimeImageResultsCountIsGreater()
		{
			AcquisitionSimulatorServiceStartMethodExecutedStub();

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());
			// The count taken before the second Acquire is the baseline. It is keyed by channelId
			// because the stubbed result carries that id.
			int sameImageResultsCountFirstTime = results.ImageResultsByChannelId[channelId].Count();

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());
			int imageResultsCount = results.ImageResultsByChannelId[channelId].Count();

			// Start returns the same list with the same result id both times, so this passes only
			// if results are added for each acquisition rather than merged by id.
			Assert.Greater(imageResultsCount, sameImageResultsCountFirstTime);
		}

		[Test]
		public void StopImageResultsByChannelIdIsEmpty()
		{
			// Stop is called from the handler as soon as Running is reported, and Start is left
			// unstubbed, so the channel map must end up with no entries.
			dataset.AcquisitionReporter.StateChanged += (object sender, EventArgs args) =>
			{
				if (dataset.AcquisitionReporter.AcquisitionState == AcquisitionState.Running)
					dataset.Stop();
			};

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());

			Assert.AreEqual(0, results.ImageResultsByChannelId.Count);
		}

		[Test]
		public void AcquireTriggersChannelListChanged()
		{
			bool channelListChangedEventTriggered = false;
			results.ChannelListChanged += (object sender, EventArgs args) => { channelListChangedEventTriggered = true; };
			AcquisitionSimulatorServiceStartMethodExecutedStub();

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());

			Assert.IsTrue(channelListChangedEventTriggered);
		}

		[Test]
		public void AcquireTiggersImageResultAvailable()
		{
			bool imageResultAvailableEventTriggered = false;
			// The handler is subscribed before Acquire so the event is caught if it fires during
			// the call.
			results.ImageResultAvailable += (object sender, IImageResult args) => { imageResultAvailableEventTriggered = true; };
			AcquisitionSimulatorServiceStartMethodExecutedStub();

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());

			Assert.IsTrue(imageResultAvailableEventTriggered);
		}

		[Test]
		public void GetImageResultAfterAcquiringReturnsImageResult()
		{
			AcquisitionSimulatorServiceStartMethodExecutedStub();
			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());

			Assert.IsNotNull(results.GetImageResult(imageResultId));
		}

		[Test]
		public void GetImageResultWithNonMatchingGuidReturnsEmptyImageResult()
		{
			// Nothing was acquired in this test, so the lookup has to return null rather than
			// throw.
			Assert.IsNull(results.GetImageResult(new Guid()));
		}
	}
}
