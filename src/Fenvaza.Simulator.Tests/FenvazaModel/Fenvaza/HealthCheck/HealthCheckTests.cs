using System;

using Fenvaza.Interface;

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
    }
}
