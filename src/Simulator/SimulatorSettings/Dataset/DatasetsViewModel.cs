/*
 * Exposes the simulator's dataset list and selection to the settings UI. The list is the model's
 * own collection, and SelectedDataset reads and writes the model's selection. The model's
 * SelectedDatasetChanged event becomes PropertyChanged, so bindings follow selections made
 * elsewhere.
 */
using System.Collections.ObjectModel;
using Fenvaza.Simulator.SimulatorSettings.MvvmBase;
using Fenvaza.Simulator.FenvazaModel.Fenvaza;

namespace Fenvaza.Simulator.SimulatorSettings.Dataset
{
    public class DatasetsViewModel : ViewModelBase
    {
        private readonly Fenvaza.Simulator.FenvazaModel.Fenvaza.Fenvaza fenvaza;

        public DatasetsViewModel(FenvazaModel.Fenvaza.Fenvaza fenvaza)
        {
            this.fenvaza = fenvaza;
            DatasetList = fenvaza.DatasetsList;
            this.fenvaza.SelectedDatasetChanged += Fenvaza_SelectedDatasetChanged;
        }

        private void Fenvaza_SelectedDatasetChanged(object sender, System.EventArgs e)
        {
            OnPropertyChanged(nameof(SelectedDataset));
        }

        public ObservableCollection<DatasetViewModel> DatasetList { get; }

        public DatasetViewModel SelectedDataset
        {
            get
            {
                return fenvaza.SelectedDataset;
            }

            // Raises no notification here; bindings update only if the model raises
            // SelectedDatasetChanged.
            set
            {
                fenvaza.SelectedDataset = value;
            }
        }
    }
}
