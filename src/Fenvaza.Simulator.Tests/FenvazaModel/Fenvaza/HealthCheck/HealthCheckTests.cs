/*
 * Runs the shared health check test suite against the simulator's Fenvaza, and checks that setting
 * a status through HealthCheckViewModel updates the underlying health check, its hint and its
 * change events. The locator stub gets no services configured here, so any lookup gets the stub's
 * default answer.
 */
using System;
using System.Collections.Generic;

using Fenvaza.Interface;
using Fenvaza.Interface.HealthCheck;
using Fenvaza.Simulator.SimulatorSettings.HealthCheck;

using NUnit;
using NUnit.Framework;

using Rhino.Mocks;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.HealthCheckModel
{
    [TestFixture]
    public class HealthCheckTests : global::Fenvaza.Interface.HealthCheck.IHealthCheckTests
    {
        [ThreadStatic]
        private static IServiceLocator serviceLocatorStub;
        
        public HealthCheckTests()
        {
            ServiceLocator.SetLocationProvider(() => serviceLocatorStub);
        }

        protected override IFenvaza CreateFenvaza()
        {
            serviceLocatorStub = MockRepository.GenerateStub<IServiceLocator>();
            return new Fenvaza(this.applicationLoggerStub);
        }

        /// <summary>
        /// Failure must set the status and a hint, raising StatusChanged before HintChanged, and
        /// the list records that order. Switching back to Nominal must clear the hint to an empty
        /// string.
        /// </summary>
        [Test]
        public void StatusSetThroughViewModelSetsItsHintAndRaisesChanges()
        {
            var changes = new List<string>();
            fenvaza.HealthCheck.StatusChanged += (sender, args) => changes.Add("Status");
            fenvaza.HealthCheck.HintChanged += (sender, args) => changes.Add("Hint");
            // The cast needs fenvaza.HealthCheck to be the simulator's HealthCheck class, or it
            // throws InvalidCastException.
            var viewModel = new HealthCheckViewModel((HealthCheck)fenvaza.HealthCheck);

            viewModel.Status = HealthStatus.Failure;

            Assert.AreEqual(HealthStatus.Failure, fenvaza.HealthCheck.Status);
            Assert.AreEqual("Please check the FENVAZA connection and try again.", fenvaza.HealthCheck.Hint);
            CollectionAssert.AreEqual(new[] { "Status", "Hint" }, changes);

            viewModel.Status = HealthStatus.Nominal;

            Assert.AreEqual("", fenvaza.HealthCheck.Hint);
        }
    }
}
