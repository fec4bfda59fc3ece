/*
 * Runs the shared Fenvaza test suite against the simulator's Fenvaza. Each test builds a fresh
 * service locator stub that returns a mocked acquisition simulator service, and sets a dataset
 * setup delay of 3 milliseconds.
 */
using System;

using Fenvaza.Interface;
using Fenvaza.Interface.Dataset;

using global::Fenvaza.Interface.Dataset.Results;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel;
using global::Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel;
using global::Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.Results;
using global::Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;

using NUnit;
using NUnit.Framework;

using Rhino.Mocks;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza
{
	[TestFixture]
	public class FenvazaTests : IFenvazaTests
	{
		/// <summary>
		/// Per-thread field that the locator lambda reads on each lookup; TearDown sets it to null
		/// so a test's stub does not outlive that test on this thread.
		/// </summary>
		[ThreadStatic]
		private static IServiceLocator serviceLocatorStub;

		private IAcquisitionSimulatorService acquisitionSimulatorService;

		public FenvazaTests()
		{
			ServiceLocator.SetLocationProvider(() => serviceLocatorStub);
		}

		protected override IFenvaza CreateFenvaza()
		{
			serviceLocatorStub = MockRepository.GenerateStub<IServiceLocator>();
			acquisitionSimulatorService = MockRepository.GenerateMock<IAcquisitionSimulatorService>();
			serviceLocatorStub.Stub(i => i.GetService<IAcquisitionSimulatorService>()).Return(acquisitionSimulatorService);

			return new Fenvaza(this.applicationLoggerStub);
		}

		[SetUp]
		public override void Setup()
		{
			base.Setup();
			((Dataset)dataset).SetupTimeDelayInSeconds = TimeSpan.FromMilliseconds(3);
		}

		[TearDown]
		public void TearDown()
		{
			serviceLocatorStub = null;
		}
	}
}
