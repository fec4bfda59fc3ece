/*
 * Runs the shared dataset test suite from IDatasetTests against the simulator's Fenvaza, and adds
 * two checks that acquiring, and stopping in the middle of an acquisition, write info logs. Each
 * test builds a fresh service locator stub that hands out a mocked acquisition simulator service,
 * so any lookup of IAcquisitionSimulatorService through ServiceLocator gets that mock. Setup then
 * cuts the simulated setup delay and estimated time down to a few milliseconds.
 */
using System;
using System.Collections.Generic;

using Fenvaza.Interface;
using Fenvaza.Interface.ApplicationLogger;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Parameters;
using Fenvaza.Interface.Dataset.Results;

using global::Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel;
using global::Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel;
using global::Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.Results;
using global::Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;

using NUnit;
using NUnit.Framework;

using Rhino.Mocks;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel
{
	[TestFixture]
	public class DatasetTests : IDatasetTests
	{
		/// <summary>
		/// One stub per test thread; the provider lambda reads this field on every lookup, so
		/// ServiceLocator returns whatever CreateFenvaza last stored on the current thread.
		/// </summary>
		[ThreadStatic]
		private static IServiceLocator serviceLocatorStub;

		private IAcquisitionSimulatorService acquisitionSimulatorService;
		private IAcquisitionParameters acquisitionParameters;

		public DatasetTests()
		{
			ServiceLocator.SetLocationProvider(() => serviceLocatorStub);
		}

		protected override IFenvaza CreateFenvaza()
		{
			// A new stub and mock are made on every creation, so stubbed calls from an earlier
			// test do not carry into the next.
			serviceLocatorStub = MockRepository.GenerateStub<IServiceLocator>();
			acquisitionSimulatorService = MockRepository.GenerateMock<IAcquisitionSimulatorService>();
			serviceLocatorStub.Stub(i => i.GetService<IAcquisitionSimulatorService>()).Return(acquisitionSimulatorService);

			return new Fenvaza(this.applicationLoggerStub);
		}

		[SetUp]
		public override void Setup()
		{
			base.Setup();
			// This runs after base.Setup because the casts below read the dataset field. Those
			// casts also need the concrete simulator Dataset and AcquisitionReporter, or they
			// throw InvalidCastException.
			acquisitionParameters = MockRepository.GenerateMock<IAcquisitionParameters>();

			((Dataset)dataset).SetupTimeDelayInSeconds = TimeSpan.FromMilliseconds(2);
			((AcquisitionReporter)dataset.AcquisitionReporter).EstimatedTime = TimeSpan.FromMilliseconds(5);
		}

		[TearDown]
		public void TearDown()
		{
			// Clears this thread's stub so a later lookup on the same thread sees null rather than
			// this test's objects.
			serviceLocatorStub = null;
		}

		[Test]
		public void AcquireWillLog()
		{
			ImageResult imageResultModel = new ImageResult
			{
				Id = Guid.NewGuid(),
			};
			IEnumerable<IImageResult> imageResults = new List<IImageResult>
			{
				imageResultModel,
			};

			// Any call to Start, whatever its arguments, returns the one-image list built above.
			acquisitionSimulatorService.Stub(i => i.Start(Arg<List<Guid>>.Is.Anything, Arg<IDataset>.Is.Anything
				, Arg<IAcquisitionParameters>.Is.Anything, Arg<IDataSetParameters>.Is.Anything))
				.Return(imageResults);
			dataset.Acquire(acquisitionParameters);
			// Only checks that LogInfo ran at least once with any two strings; the logged text
			// itself is not checked.
			this.applicationLoggerStub.AssertWasCalled(logger => logger.LogInfo(Arg<string>.Is.Anything, Arg<string>.Is.Anything)
				, options => options.Repeat.AtLeastOnce());
		}

		[Test]
		public void StopDuringAcquisitionWillLog()
		{
			// Stop is called from inside the state-change notification as soon as the reporter
			// shows Acquiring, so the stop happens while Acquire is still running; Start is not
			// stubbed in this test.
			this.dataset.AcquisitionReporter.StateChanged += (sender, args) =>
			{
				if (this.dataset.AcquisitionReporter.AcquisitionState == AcquisitionState.Acquiring)
					this.dataset.Stop();
			};

			this.dataset.Acquire(acquisitionParameters);

			this.applicationLoggerStub.AssertWasCalled(logger => logger.LogInfo(Arg<string>.Is.Anything, Arg<string>.Is.Anything)
				, options => options.Repeat.AtLeastOnce());
		}
	}
}
