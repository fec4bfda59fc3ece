using System;
using System.Linq;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Parameters;
using Fenvaza.Interface.Dataset.Results;

namespace Fenvaza.Simulator
{
    /// <summary>
    /// Holds data and results from an Result Dataset used for searialization and deserialization.
    /// </summary>
    public interface IDatasetSerialized
    {        
        bool CanAcquire { get;  }
        bool CanSetup { get; }
        SetupState State { get; }
        string CanAcquireHint { get; }
        Guid Id { get; }
        string SetupHint { get; }
        TimeSpan SetupTimeInSeconds { get; }
        IAcquisitionReporter AcquisitionReporter { get; } 
        IResults Results { get; }
        IDataSetParameters Parameters { get; }
    }
}
