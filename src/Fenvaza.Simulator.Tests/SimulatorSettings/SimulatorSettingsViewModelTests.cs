/*
 * Tests the simulator settings view model on the fixture's Fenvaza. A new simulated image path
 * changes the resolution and is saved. SupportsDatasetParameters lets a new dataset acquire before
 * setup, and an unavailable acquisition property stops counting toward validity. TearDown puts
 * back the image path and both flags before the base disposes the Fenvaza and deletes the settings
 * file.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NUnit.Framework;

namespace Fenvaza.Simulator.SimulatorSettings
{
	[TestFixture]
	public class SimulatorSettingsViewModelTests : SimulatorServicesTests
	{
		SimulatorSettingsViewModel settings;
		string defaultImagePath;

		public override void Setup()
		{
			base.Setup();
			settings = new SimulatorSettingsViewModel((FenvazaModel.Fenvaza.Fenvaza)fenvaza);
			// The starting path is kept so TearDown can restore it.
			defaultImagePath = settings.SimulatedImagePath;
		}

		public override void TearDown()
		{
			settings.SimulatedImagePath = defaultImagePath;
			settings.SupportsDatasetParameters = false;
			settings.AcquisitionPropertyAvailable_DwellTime = true;
			base.TearDown();
		}

		[Test]
		public void NewSimulatedImagePathChangesResolutionAndIsSaved()
		{
			var imagePath = Path.GetFullPath("simulated.png");
			using (var bitmap = new Bitmap(64, 32))
				bitmap.Save(imagePath, ImageFormat.Png);

			settings.SimulatedImagePath = imagePath;

			Assert.AreEqual(64, settings.ResolutionWidth);
			Assert.AreEqual(32, settings.ResolutionHeight);
			// The path is in the settings file right away, with no Dispose in between.
			StringAssert.Contains(imagePath, File.ReadAllText(SettingsFile));
		}

		[Test]
		public void SupportsDatasetParametersLetsNewDatasetAcquireBeforeSetup()
		{
			settings.SupportsDatasetParameters = true;
			Assert.IsTrue(fenvaza.CreateDataset(null).CanAcquire);

			settings.SupportsDatasetParameters = false;
			var notSetUp = fenvaza.CreateDataset(null);
			Assert.IsFalse(notSetUp.CanAcquire);
			// Without the flag, a new dataset needs Setup first, and the hint says so.
			StringAssert.Contains("has not been setup yet", notSetUp.CanAcquireHint);
		}

		[Test]
		public void UnavailableAcquisitionPropertyNoLongerCountsInParametersValidity()
		{
			settings.AcquisitionPropertyAvailable_DwellTime = false;
			var parameters = fenvaza.CreateDataset(null).Parameters;

			// A dwell time of 5 breaks the under-1-second rule, yet it does not count once the
			// property is unavailable.
			parameters.DwellTime.Value = 5;

			Assert.IsFalse(parameters.DwellTime.IsAvailable);
			Assert.IsTrue(parameters.IsValid);
		}
	}
}
