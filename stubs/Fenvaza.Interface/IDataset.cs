// Stand-in for the host's plug-in SDK (Fenvaza.Interface), which is not to be had:
// only the members that the plug-in, its tests and the example host call through it.
using System;
using System.Collections.Generic;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Parameters;
using Fenvaza.Interface.Dataset.Results;

namespace Fenvaza.Interface.Dataset
{
    public enum SetupState
    {
        SetupDefined,
        SetupFinished,
        SetupCancelled,
        SetupInvalid
    }

    public interface IDataset
    {
        Guid Id { get; }
        SetupState State { get; }
        bool CanSetup { get; }
        string SetupHint { get; }
        bool CanAcquire { get; }
        string CanAcquireHint { get; }
        IAcquisitionReporter AcquisitionReporter { get; }
        IResults Results { get; }
        IDataSetParameters Parameters { get; }
        ISetupResults Setup();
        List<Guid> Acquire(IAcquisitionParameters acquisitionParameters);
        void Stop();
        void Reset();
    }

    public interface ISetupResults
    {
        double? ImageHorizontalFieldWidthMeters { get; }
        int? ResolutionWidth { get; }
        int? ResolutionHeight { get; }
    }

    public interface IAcquisitionParameters
    {
        int X { get; }
        int Y { get; }
        int Z { get; }
        List<string> InputImageFiles { get; set; }
    }

    public interface IChannelMetadata
    {
        string Name { get; }
    }

    public interface IChannelGroup
    {
    }
}

namespace Fenvaza.Interface.Dataset.AcquisitionReporter
{
    public enum AcquisitionState
    {
        Ready,
        Acquiring,
        // The SDK's tests wait for Running; the plug-in reports the same state as Acquiring.
        Running = Acquiring,
        Completed,
        Stopped
    }

    public interface IAcquisitionReporter
    {
        TimeSpan EstimatedTime { get; }
        AcquisitionState AcquisitionState { get; }
        TimeSpan EstimatedTimeLeft { get; }
        event EventHandler StateChanged;
    }
}

namespace Fenvaza.Interface.Dataset.Results
{
    public interface IResults
    {
        Dictionary<Guid, IEnumerable<IImageResult>> ImageResultsByChannelId { get; }
        Dictionary<Guid, IChannelMetadata> ChannelMetadaByChannelId { get; }
        IEnumerable<Guid> ChannelList { get; }
        IImageResult GetImageResult(Guid imageResultId);
        event EventHandler ChannelListChanged;
        event EventHandler<IImageResult> ImageResultAvailable;
    }

    public interface IImageResult
    {
        Guid Id { get; }
        Guid ChannelId { get; }
        string ImagePath { get; }
        IAcquisitionParameters AcquisitionParameters { get; }
        string ResultHash { get; }
    }

    public interface IResultFile
    {
    }
}
