/*
 * Exercises the real AcquisitionSimulatorService against a stubbed dataset. Setup must raise its
 * setup event, and Start must raise its state and estimated-time events and return image results.
 * Calling Stop during acquisition must make Start return null. Each test starts from one channel
 * with metadata and one image result, wrapped in a Results object. The dataset stub returns that
 * Results object together with an AcquisitionReporter whose estimated time is 5 milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Parameters;
using Fenvaza.Interface.Dataset.Results;

using global::Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel;
using global::Fenvaza.Simulator.Services.AcquisitionSimulatorService;

using NUnit;
using NUnit.Framework;

using Rhino.Mocks;

namespace Fenvaza.Simulator.Services.AcquisitionSimulatorService
{
	[TestFixture]
	public class AcquisitionSimulatorServiceTests
	{
		#region Fields
		private AcquisitionSimulatorService acquisitionService;

		private AcquisitionReporter reporter;

		private IResults results;

		private IDataset dataset;

		private IAcquisitionParameters acquisitionParameters;

		private IDataSetParameters datasetParameters;

		/// <summary>
		/// These collections are readonly and shared across tests, so Setup clears them before
		/// adding. Each test therefore sees exactly one channel, one metadata entry and one image
		/// list, all keyed by the same id.
		/// </summary>
		private readonly List<Guid> channelsList = new List<Guid>();
		private readonly Dictionary<Guid, IChannelMetadata> channelMetadaByChannelId = new Dictionary<Guid, IChannelMetadata>();
		private readonly Dictionary<Guid, IEnumerable<IImageResult>> imageResultsByChannelId = new Dictionary<Guid, IEnumerable<IImageResult>>();
		#endregion

		#region Setup
		[SetUp]
		public void Setup()
		{
			//preparing acquisitionService tests
			acquisitionService = new AcquisitionSimulatorService();

			//preparing data to test
			reporter = new AcquisitionReporter()
			{
				EstimatedTime = TimeSpan.FromMilliseconds(5)
			};

			channelsList.Clear();
			channelMetadaByChannelId.Clear();
			imageResultsByChannelId.Clear();
			Guid channelId = Guid.NewGuid();
			channelsList.Add(channelId);
			channelMetadaByChannelId.Add(channelId,
				new Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ChannelMetadata
				{
					Name = "Hydrogen"
				});


			imageResultsByChannelId.Add(channelId, new List<IImageResult>()
			{
				new Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel.ImageResult
				{
					Id = Guid.NewGuid(),
					ChannelId = channelId
				}
			});

			results = new Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.Results.Results
			{
				ChannelList = channelsList,
				ImageResultsByChannelId = imageResultsByChannelId,
				ChannelMetadaByChannelId = channelMetadaByChannelId
			};

			// The stub serves the reporter and results built above; every other IDataset member
			// keeps its stub default.
			dataset = MockRepository.GenerateStub<IDataset>();
			dataset.Stub(s => s.AcquisitionReporter).Return(reporter);
			dataset.Stub(s => s.Results).Return(results);

			acquisitionParameters = MockRepository.GenerateStub<IAcquisitionParameters>();
			// Stub properties keep the values assigned to them, so Start sees an empty list of
			// input files rather than null.
			acquisitionParameters.InputImageFiles = new List<string>();

			datasetParameters = MockRepository.GenerateStub<IDataSetParameters>();
		}

		[TearDown]
		public void TearDown()
		{
			acquisitionService = null;
		}
		#endregion
		#region Tests
		[Test]
		public void SetupTriggersSetupStateChanged()
		{
			//Arrange
			bool setupStateChangedEventInvoked = false;
			// Setup is given a fresh id that is not in channelsList; the test only needs the event
			// to be raised.
			acquisitionService.SetupStateChanged += (sender, args) =>
			{
				setupStateChangedEventInvoked = true;
			};

			//Act
			acquisitionService.Setup(Guid.NewGuid());

			//Assert
			Assert.IsTrue(setupStateChangedEventInvoked);
		}

		[Test]
		public void StartTriggersStateChanged()
		{
			//Arrange
			bool stateChangedEventInvoked = false;
			acquisitionService.StateChanged += (sender, args) =>
			{
				stateChangedEventInvoked = true;
			};

			//Act
			acquisitionService.Start(channelsList, dataset, acquisitionParameters, datasetParameters);

			//Assert
			Assert.IsTrue(stateChangedEventInvoked);
		}

		[Test]
		public void StartTriggersEstimatedTimeLeftChanged()
		{
			//Arrange
			bool estimatedTimeLeftChangedEventInvoked = false;
			acquisitionService.EstimatedTimeLeftChanged += (sender, args) =>
			{
				estimatedTimeLeftChangedEventInvoked = true;
			};

			//Act
			acquisitionService.Start(channelsList, dataset, acquisitionParameters, datasetParameters);

			//Assert
			Assert.IsTrue(estimatedTimeLeftChangedEventInvoked);
		}

		[Test]
		public void StartImageResultsAreNotEmpty()
		{
			//Act
			IEnumerable<IImageResult> imageResults = acquisitionService.Start(channelsList, dataset, acquisitionParameters, datasetParameters);
			//Assert
			Assert.IsNotNull(imageResults);
			// First throws InvalidOperationException if Start returned an empty sequence, so the
			// test also fails when there are no results.
			IImageResult imageResult = imageResults.First();

			Assert.That(imageResult.ImagePath, Is.Not.Null.And.Not.Empty);
			Assert.That(imageResult.Id.ToString(), Is.Not.Null.And.Not.Empty);
			Assert.IsNotNull(imageResult.AcquisitionParameters);
			// Each returned result must carry a non-empty path, its acquisition parameters and a
			// non-empty hash.
			Assert.That(imageResult.ResultHash, Is.Not.Null.And.Not.Empty);
		}

		[Test]
		public void StopImageResultsAreEmpty()
		{
			//Arrange
			acquisitionService.StateChanged += (sender, args) =>
			{
				// Stop runs inside the StateChanged handler once the service reports Acquiring.
				// This breaks off Start in the middle of its run, and Start must then return null
				// instead of results.
				if (acquisitionService.AcquisitionState == AcquisitionState.Acquiring)
					acquisitionService.Stop();
			};

			//Act
			IEnumerable<IImageResult> imageResults = acquisitionService.Start(channelsList, dataset, acquisitionParameters, datasetParameters);

			//Assert
			Assert.IsNull(imageResults);
		}
		#endregion
	}
}
