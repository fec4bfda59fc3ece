/*
 * Makes every test under this namespace run in a fresh temporary folder, and gives the plug-in's
 * tests a base fixture whose Fenvaza uses a new ServiceLocator each time. Setup removes the
 * dataset's setup delay and cuts the estimated acquisition time to 5 ms so runs end quickly.
 * TearDown deletes the settings file after the base has disposed the Fenvaza, whose Dispose writes
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fenvaza.Interface;
using Fenvaza.Interface.Dataset;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.AcquisitionReporterModel;
using NUnit.Framework;

namespace Fenvaza.Simulator
{
	/// <summary>
	/// Runs the tests in a temporary working folder, where the plug-in saves fdisettings.xml.
	/// </summary>
	[SetUpFixture]
	public class WorkingFolder
	{
		string previousFolder;
		string folder;

		[OneTimeSetUp]
		public void Enter()
		{
			previousFolder = Directory.GetCurrentDirectory();
			folder = Directory.CreateTempSubdirectory().FullName;
			Directory.SetCurrentDirectory(folder);
		}

		[OneTimeTearDown]
		public void Leave()
		{
			Directory.SetCurrentDirectory(previousFolder);
			// Deleting recursively also removes any files the tests leave behind.
			Directory.Delete(folder, true);
		}
	}

	/// <summary>
	/// A dataset fixture on the plug-in's own services: each Fenvaza registers them on a fresh ServiceLocator.
	/// </summary>
	public abstract class SimulatorServicesTests : IDatasetTests
	{
		/// <summary>
		/// A relative name, resolved against the temporary working folder.
		/// </summary>
		protected const string SettingsFile = "fdisettings.xml";

		protected override IFenvaza CreateFenvaza()
		{
			var serviceLocator = new ServiceLocator();
			// The provider is replaced before the Fenvaza is built, so what the Fenvaza registers
			// lands on the new locator.
			ServiceLocator.SetLocationProvider(() => serviceLocator);
			return new FenvazaModel.Fenvaza.Fenvaza(applicationLoggerStub);
		}

		public override void Setup()
		{
			// The base creates the Fenvaza and the dataset, which the casts below need.
			base.Setup();
			((Dataset)dataset).SetupTimeDelayInSeconds = TimeSpan.Zero;
			((AcquisitionReporter)dataset.AcquisitionReporter).EstimatedTimeInput = "0:00:00.005";
		}

		public override void TearDown()
		{
			base.TearDown();
			File.Delete(SettingsFile);
		}

		protected static AcquisitionParameters WithInputImages(params string[] inputImageFiles)
		{
			return new AcquisitionParameters { InputImageFiles = new List<string>(inputImageFiles) };
		}
	}
}
