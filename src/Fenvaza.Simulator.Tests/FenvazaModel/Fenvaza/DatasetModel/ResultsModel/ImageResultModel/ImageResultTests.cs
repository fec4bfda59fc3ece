/*
 * Prepares the inherited image-result tests by running one dataset acquisition against a mocked
 * acquisition simulator service before every test. Setup makes a new channel id and shortens the
 * timings. Acquire then stubs Start to return a single ImageResult with that channel, the shared
 * parameters mock, metadata and an image path. It looks that result up through the results and
 * stores it in the base imageResult field.
 */
using Fenvaza.Interface;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel;
using Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
using NUnit.Framework;
using Rhino.Mocks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel
{
	[TestFixture]
	public class ImageResultTests : IImageResultTests
	{
		[ThreadStatic]
		static IServiceLocator serviceLocatorStub;
		IAcquisitionSimulatorService acquisitionSimulatorService;
		IAcquisitionParameters acquisitionParameters;
		Guid channelId;

		public ImageResultTests()
		{
			ServiceLocator.SetLocationProvider(() => serviceLocatorStub);
		}

		protected override IFenvaza CreateFenvaza()
		{
			serviceLocatorStub = MockRepository.GenerateStub<IServiceLocator>();
			acquisitionSimulatorService = MockRepository.GenerateMock<IAcquisitionSimulatorService>();
			serviceLocatorStub.Stub(i => i.GetService<IAcquisitionSimulatorService>()).Return(acquisitionSimulatorService);
			acquisitionParameters = MockRepository.GenerateMock<IAcquisitionParameters>();
			return new Fenvaza(applicationLoggerStub);
		}

		[SetUp]
		public override void Setup()
		{
			base.Setup();
			// This must run before Acquire, because the stubbed result is built with this channel
			// id and the lookup uses it as its key.
			channelId = Guid.NewGuid();
			((Dataset)dataset).SetupTimeDelayInSeconds = TimeSpan.FromMilliseconds(2);
			((AcquisitionReporterModel.AcquisitionReporter)dataset.AcquisitionReporter).EstimatedTime = TimeSpan.FromMilliseconds(5);
			Acquire();
		}

		void Acquire()
		{
			AcquisitionSimulatorServiceStartMethodExecutedStub();
			dataset.Acquire(acquisitionParameters);

			// First throws if the channel holds no results, so Setup fails when the acquisition
			// produced nothing.
			IEnumerable<IImageResult> imageResults = results.ImageResultsByChannelId[channelId];
			imageResult = results.GetImageResult(imageResults.First().Id);
		}

		void AcquisitionSimulatorServiceStartMethodExecutedStub()
		{
			var metadata = new Dictionary<string, object>() { { "ImageName", "Image1" } };


			// The image path is joined to the test directory, so the image file has to be present
			// in the test output.
			var imageResult1 = new ImageResult()
			{
				Id = Guid.NewGuid(),
				ChannelId = channelId,
				AcquisitionParameters = acquisitionParameters,
				Metadata = metadata,
				ImagePath = Path.Combine(TestContext.CurrentContext.TestDirectory, "VeloxSimulationImage512x512 Int normalized.tif"),
			};


			IEnumerable<IImageResult> imageResults = new List<IImageResult>() { imageResult1 };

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
			base.TearDown();
			serviceLocatorStub = null;
		}
	}
}
