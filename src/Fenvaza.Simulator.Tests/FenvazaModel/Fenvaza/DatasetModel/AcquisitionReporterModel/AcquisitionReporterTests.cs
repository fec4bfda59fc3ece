/*
 * Runs the inherited acquisition-reporter tests, plus three of its own, against a simulator
 * Fenvaza whose service locator hands out a mocked acquisition simulator service. CreateFenvaza
 * builds the thread-local locator stub and the mock, and Setup shortens the dataset's timings.
 * Each test stubs Start or IsCurrentDatasetAcquiring, calls Acquire, and watches the reporter's
 * StateChanged event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Fenvaza.Interface;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel;
using Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
using NUnit.Framework;
using Rhino.Mocks;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel
{
	[TestFixture]
	public class AcquisitionReporterTests : IAcquisitionReporterTests
	{
		/// <summary>
		/// ThreadStatic gives every thread its own copy, which starts as null, so a stub assigned
		/// on one thread is not seen on another.
		/// </summary>
		[ThreadStatic]
		static IServiceLocator serviceLocatorStub;
		IAcquisitionSimulatorService acquisitionSimulatorService;

		public AcquisitionReporterTests()
		{
			// The lambda reads the field at each lookup, so it returns whichever stub the calling
			// thread has assigned, including one set later or on a worker thread.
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
			// Base setup runs first so that the dataset and its reporter exist. The casts reach
			// the concrete simulator classes to set a 2 ms setup delay and a 5 ms estimated time.
			base.Setup();
			((Dataset)dataset).SetupTimeDelayInSeconds = TimeSpan.FromMilliseconds(2);
			((AcquisitionReporter)dataset.AcquisitionReporter).EstimatedTime = TimeSpan.FromMilliseconds(5);
		}

		void AcquisitionSimulatorServiceStartMethodExecutedStub()
		{
			// Start on the mock returns this one-result list for any arguments, so Acquire has an
			// image result to report.
			var imageResult = new ImageResult() { Id = Guid.NewGuid(), ChannelId = Guid.NewGuid() };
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
		public new void TearDown()
		{
			serviceLocatorStub = null;
			base.TearDown();
		}

		[Test]
		public void AcquireTriggersEstimatedTimeLeftChanged()
		{
			bool estimatedTimeLeftChangedEventTriggered = false;
			reporter.StateChanged += (object sender, EventArgs args) => { estimatedTimeLeftChangedEventTriggered = true; };

			AcquisitionSimulatorServiceStartMethodExecutedStub();

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());

			Assert.IsTrue(estimatedTimeLeftChangedEventTriggered);
		}

		[Test]
		public void AcquireChangesAcquisitionStateToRunning()
		{
			ManualResetEvent acquisitionStateSetToRunning = new ManualResetEvent(initialState: false);
			reporter.StateChanged += (object sender, EventArgs args) =>
			{
				if (reporter.AcquisitionState == AcquisitionState.Running)
				{
					acquisitionStateSetToRunning.Set();
				}
			};

			// Acquire runs on a pool thread, where the thread-static locator starts as null, so
			// the stub and mock must be rebuilt there.
			Task.Run(() =>
			{
				// Since we're overriding the acquisition service for the main thread we have to also do it in this async thread,
				// because that's where the acquisition takes place (in the acquire method) and we need our stub there.
				serviceLocatorStub = MockRepository.GenerateStub<IServiceLocator>();
				acquisitionSimulatorService = MockRepository.GenerateMock<IAcquisitionSimulatorService>();
				serviceLocatorStub.Stub(i => i.GetService<IAcquisitionSimulatorService>()).Return(acquisitionSimulatorService);

				AcquisitionSimulatorServiceStartMethodExecutedStub();
				// Acquire all while in the async thread, so that it calls the Acquire() method and reaches the state change.
				dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());
			});

			// Blocks with no timeout until the handler sees the Running state.
			acquisitionStateSetToRunning.WaitOne();
		}

		[Test]
		public void StopChangesAcquisitionStateToStopped()
		{
			// Return true so that the reporter doesn't consider the acquisition complete (acquisition's stopped by a client)
			acquisitionSimulatorService.Stub(i => i.IsCurrentDatasetAcquiring(Arg<IDataset>.Is.Anything)).Return(true);
			// Stop is called from inside the handler as soon as Running is reported, so the state
			// read after Acquire returns must be Stopped.
			reporter.StateChanged += (object sender, EventArgs args) =>
			{
				if (reporter.AcquisitionState == AcquisitionState.Running)
					dataset.Stop();
			};

			dataset.Acquire(MockRepository.GenerateStub<IAcquisitionParameters>());

			Assert.AreEqual(AcquisitionState.Stopped, reporter.AcquisitionState);
		}
	}
}
