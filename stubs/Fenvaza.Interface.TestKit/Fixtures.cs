// Stand-in for the SDK's abstract NUnit fixtures, which are not to be had: a plug-in's fixture
// derives from one and creates its Fenvaza; Setup makes the logger stub, the Fenvaza and the
// dataset parts the fixture works on, TearDown disposes the Fenvaza. The tests are the plug-in's.
using System;
using Fenvaza.Interface.ApplicationLogger;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Results;
using NUnit.Framework;
using Rhino.Mocks;

namespace Fenvaza.Interface
{
    public abstract class FenvazaFixture
    {
        protected IApplicationLogger applicationLoggerStub;
        protected IFenvaza fenvaza;

        protected abstract IFenvaza CreateFenvaza();

        [SetUp]
        public virtual void Setup()
        {
            applicationLoggerStub = MockRepository.GenerateStub<IApplicationLogger>();
            fenvaza = CreateFenvaza();
        }

        [TearDown]
        public virtual void TearDown()
        {
            (fenvaza as IDisposable)?.Dispose();
        }
    }

    public abstract class IFenvazaTests : FenvazaFixture
    {
        protected IDataset dataset;

        public override void Setup()
        {
            base.Setup();
            dataset = fenvaza.CreateDataset(TestContext.CurrentContext.WorkDirectory);
        }
    }
}

namespace Fenvaza.Interface.About
{
    public abstract class IAboutTests : FenvazaFixture
    {
    }
}

namespace Fenvaza.Interface.HealthCheck
{
    public abstract class IHealthCheckTests : FenvazaFixture
    {
    }
}

namespace Fenvaza.Interface.Dataset
{
    public abstract class IDatasetTests : IFenvazaTests
    {
    }
}

namespace Fenvaza.Interface.Dataset.AcquisitionReporter
{
    public abstract class IAcquisitionReporterTests : IDatasetTests
    {
        protected IAcquisitionReporter reporter;

        public override void Setup()
        {
            base.Setup();
            reporter = dataset.AcquisitionReporter;
        }
    }
}

namespace Fenvaza.Interface.Dataset.Results
{
    public abstract class IResultsTests : IDatasetTests
    {
        protected IResults results;

        public override void Setup()
        {
            base.Setup();
            results = dataset.Results;
        }
    }

    public abstract class IImageResultTests : IResultsTests
    {
        protected IImageResult imageResult;
    }
}
