/*
 * Declares a store for the current IFenvaza state. Callers hand over state with
 * UpdateFenvazaState, check for earlier data, and then load, save or remove it, with separate
 * calls to save single settings.
 */
using Fenvaza.Interface;

namespace Fenvaza.Simulator.Services.FenvazaSerializationService
{
    public interface IFenvazaSerializationService
    {
        void UpdateFenvazaState(IFenvaza fenvaza);

        IFenvaza CurrentFenvaza { get; }
        bool IsPreviousDataExist();

        void RemoveData();
        void LoadData();

        void SaveData();
        void SaveSimulatedImageFilePath();
        void SaveHorizontalFieldWidth();
        void SaveSupportsDatasetParameters();
        void SaveAvailableAcquisitionProperties();
    }

}
