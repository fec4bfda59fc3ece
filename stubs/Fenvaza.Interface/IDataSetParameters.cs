// Stand-in for the host's plug-in SDK (Fenvaza.Interface), which is not to be had:
// only the members that the plug-in, its tests and the example host call through it.
using System.Collections.Generic;

namespace Fenvaza.Interface.Dataset.Parameters
{
    public interface IDataSetParameters
    {
        IDwellTime DwellTime { get; }
        IElements Elements { get; }
        IAcquisitionMode AcquisitionMode { get; }
        IBseThreshold BseThreshold { get; }
        bool IsValid { get; }
    }

    public interface IDataSetParameter
    {
        bool IsAvailable { get; }
        bool IsValid { get; }
        string IsValidHint { get; }
    }

    public interface IDwellTime : IDataSetParameter
    {
        double Value { get; set; }
    }

    public interface IElements : IDataSetParameter
    {
        void SetElements(List<string> elements);
    }

    public interface IAcquisitionMode : IDataSetParameter
    {
        string Value { get; set; }
    }

    public interface IXRaySpacing : IDataSetParameter
    {
    }

    public interface IGrainSize : IDataSetParameter
    {
    }

    public interface IBseThreshold : IDataSetParameter
    {
        double Value { get; set; }
    }

    public interface ITileImageHFW : IDataSetParameter
    {
    }

    public interface ISystemType : IDataSetParameter
    {
    }

    public interface IProcessingRecipe : IDataSetParameter
    {
    }

    public interface IBseDwellTime : IDataSetParameter
    {
    }

    public interface IBseHighVoltage : IDataSetParameter
    {
    }

    public interface IExternalDatasetId : IDataSetParameter
    {
    }
}
