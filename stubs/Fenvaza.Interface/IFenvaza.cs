// Stand-in for the host's plug-in SDK (Fenvaza.Interface), which is not to be had:
// only the members that the plug-in, its tests and the example host call through it.
using System;
using Fenvaza.Interface.About;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.HealthCheck;

namespace Fenvaza.Interface
{
    public interface IFenvaza
    {
        IAbout About { get; }
        IHealthCheck HealthCheck { get; }
        IDataset CreateDataset(string workspace);
        IDataset CreateDataset(Guid templateDatasetId, string workspace);
        IDataset GetDataset(Guid datasetId, string workspace);
        void Reset();
        event EventHandler ResetInitiated;
    }
}

namespace Fenvaza.Interface.About
{
    public interface IAbout
    {
        string FenvazaName { get; }
        Version FenvazaVersion { get; }
        string ApplicationName { get; }
        Version ApplicationVersion { get; }
        string[] DetectorModels { get; }
        string SelectedDetector { get; }
    }
}

namespace Fenvaza.Interface.ApplicationLogger
{
    public interface IApplicationLogger
    {
        void LogInfo(string message, string details = null);
        void LogError(string message, Exception exception);
    }
}

namespace Fenvaza.Interface.HealthCheck
{
    public enum HealthStatus
    {
        Nominal,
        NominalNotConnected,
        Warning,
        Failure
    }

    public interface IHealthCheck
    {
        HealthStatus Status { get; }
        string Hint { get; }
        event EventHandler StatusChanged;
        event EventHandler HintChanged;
    }
}
