/*
 * Tests the plug-in's top level. It covers the services and About values present once a Fenvaza is
 * created, ServiceLocator creating each service once and retrying after a failed initialization,
 * and dataset selection through DatasetsViewModel. It also covers Reset and the state that Dispose
 * saves to fdisettings.xml for the next Fenvaza to restore. Each Fenvaza comes from the fixture's
 * CreateFenvaza, which installs a fresh ServiceLocator, so registrations and services do not carry
 * over between tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.HealthCheck;
using Fenvaza.Simulator.Services.AcquisitionSimulatorService.Ts.Fenvaza.Interface.AcquisitionSimulatorService;
using Fenvaza.Simulator.Services.FenvazaSerializationService;
using Fenvaza.Simulator.SimulatorSettings.Dataset;
using NUnit.Framework;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza
{
	[TestFixture]
	public class FenvazaServicesTests : SimulatorServicesTests
	{
		[Test]
		public void LoadRegistersServicesAndAboutNamesSimulatorAndDetectors()
		{
			// Creating the Fenvaza in the fixture's Setup is enough for both services to be
			// registered.
			Assert.IsTrue(ServiceLocator.Current.IsServiceRegistered<IAcquisitionSimulatorService>());
			Assert.IsTrue(ServiceLocator.Current.IsServiceRegistered<IFenvazaSerializationService>());

			var about = fenvaza.About;
			Assert.AreEqual("Simulator Fenvaza", about.FenvazaName);
			Assert.AreEqual("Simulator", about.ApplicationName);
			Assert.AreEqual(new Version(1, 0, 0), about.FenvazaVersion);
			Assert.AreEqual(new Version(1, 0, 0), about.ApplicationVersion);
			CollectionAssert.AreEqual(new[] { "Super Sim EDS detector", "RENDARIO SuperX EDS Detector" }, about.DetectorModels);
			Assert.AreEqual("Super Sim EDS detector", about.SelectedDetector);
		}

		[Test]
		public void ServiceLocatorCreatesEachServiceOnceAndLetsInitializationRetryAfterAFailure()
		{
			// A separate locator that is not made the current one, so the registrations below stay
			// out of the Fenvaza's services.
			var serviceLocator = new ServiceLocator();
			var created = 0;
			// The factory counts its calls and sleeps 100 ms, so the two requests overlap while it
			// runs. One call and one shared instance show that creation happens once under
			// concurrency.
			serviceLocator.RegisterService<IDisposable>(() =>
			{
				Interlocked.Increment(ref created);
				Thread.Sleep(100);
				return new MemoryStream();
			});

			var requests = Enumerable.Range(0, 2).Select(i => Task.Run(() => serviceLocator.GetService<IDisposable>())).ToArray();
			Task.WaitAll(requests);

			Assert.AreEqual(1, created);
			Assert.AreSame(requests[0].Result, requests[1].Result);

			var fails = true;
			// While fails is true the factory throws and InitializeServices passes the exception
			// on. After the flag flips, a second call must finish within five seconds, so the
			// failure must not leave initialization stuck or blocked.
			serviceLocator.RegisterService<IFormatProvider>(() => fails ? throw new InvalidOperationException() : CultureInfo.InvariantCulture);
			Assert.Throws<InvalidOperationException>(serviceLocator.InitializeServices);
			fails = false;

			Assert.IsTrue(Task.Run(serviceLocator.InitializeServices).Wait(TimeSpan.FromSeconds(5)));
			Assert.IsTrue(serviceLocator.IsServicesInitialized);
		}

		[Test]
		public void GetDatasetSelectsItAndUnknownIdGivesNull()
		{
			// The view model follows the Fenvaza, so GetDataset on the Fenvaza is expected to set
			// its SelectedDataset and raise PropertyChanged for it.
			var datasetsViewModel = new DatasetsViewModel((Fenvaza)fenvaza);
			var changedProperties = new List<string>();
			datasetsViewModel.PropertyChanged += (sender, args) => changedProperties.Add(args.PropertyName);

			Assert.AreSame(dataset, fenvaza.GetDataset(dataset.Id, null));
			Assert.AreEqual(dataset.Id, datasetsViewModel.SelectedDataset.Id);
			CollectionAssert.Contains(changedProperties, nameof(DatasetsViewModel.SelectedDataset));

			// An unknown id gives null, and creating a dataset from a template id throws
			// NotSupportedException.
			Assert.IsNull(fenvaza.GetDataset(Guid.NewGuid(), null));
			Assert.Throws<NotSupportedException>(() => fenvaza.CreateDataset(dataset.Id, null));
		}

		[Test]
		public void ResetClearsDatasetsAndSavedStateAndRaisesResetInitiated()
		{
			var resetInitiated = false;
			fenvaza.ResetInitiated += (sender, args) => resetInitiated = true;
			((HealthCheckModel.HealthCheck)fenvaza.HealthCheck).Status = HealthStatus.Warning;
			((IDisposable)fenvaza).Dispose();
			// Dispose writes the settings file, so Reset has saved state to delete. The Warning
			// status set beforehand shows that Reset brings health back to Nominal.
			Assert.IsTrue(File.Exists(SettingsFile));

			fenvaza.Reset();

			Assert.IsNull(fenvaza.GetDataset(dataset.Id, null));
			Assert.AreEqual(HealthStatus.Nominal, fenvaza.HealthCheck.Status);
			Assert.IsFalse(File.Exists(SettingsFile));
			Assert.IsTrue(resetInitiated);
		}

		[Test]
		public void DisposeSavesStateThatNextFenvazaRestores()
		{
			// Dwell time, setup state, health and one acquisition are all changed before Dispose,
			// so each can be checked on the restored Fenvaza.
			dataset.Parameters.DwellTime.Value = 0.5;
			dataset.Setup();
			dataset.Acquire(WithInputImages());
			((HealthCheckModel.HealthCheck)fenvaza.HealthCheck).Status = HealthStatus.Warning;
			((IDisposable)fenvaza).Dispose();

			// A new Fenvaza on a fresh locator reads the file that the previous Dispose wrote.
			var restoredFenvaza = CreateFenvaza();
			var restored = restoredFenvaza.GetDataset(dataset.Id, null);

			Assert.AreEqual(HealthStatus.Warning, restoredFenvaza.HealthCheck.Status);
			Assert.AreEqual(SetupState.SetupFinished, restored.State);
			Assert.AreEqual(0.5, restored.Parameters.DwellTime.Value);
			var channelId = dataset.Results.ChannelList.First();
			CollectionAssert.AreEqual(dataset.Results.ChannelList, restored.Results.ChannelList);
			Assert.AreEqual(dataset.Results.ChannelMetadaByChannelId[channelId].Name, restored.Results.ChannelMetadaByChannelId[channelId].Name);
			Assert.AreEqual(dataset.Results.ImageResultsByChannelId[channelId].Single().ImagePath,
				restored.Results.ImageResultsByChannelId[channelId].Single().ImagePath);

			restored.Acquire(WithInputImages());

			// Restored results are added to rather than replaced, so the next acquisition gives
			// the channel its second image.
			Assert.AreEqual(2, restored.Results.ImageResultsByChannelId[channelId].Count());

			restored.Parameters.DwellTime.Value = 7;

			Assert.IsFalse(restored.Parameters.IsValid);
			Assert.IsFalse(restored.CanAcquire);
			// With only dwell time invalid, the hint is that single message ended by a newline.
			Assert.AreEqual("Dwell time must be smaller than 1s\n", restored.CanAcquireHint);

			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			// Putting a folder where the settings file goes makes the save in Dispose fail.
			// Dispose must not throw, and the current culture must still be fr-FR afterwards.
			// Culture and folder are put back before the assert, so a failure does not spill into
			// later tests.
			File.Delete(SettingsFile);
			Directory.CreateDirectory(SettingsFile);
			((IDisposable)restoredFenvaza).Dispose();
			var cultureAfterFailedSave = CultureInfo.CurrentCulture.Name;
			CultureInfo.CurrentCulture = culture;
			Directory.Delete(SettingsFile);
			Assert.AreEqual("fr-FR", cultureAfterFailedSave);
		}
	}
}
