/*
 * Base for view models that raises PropertyChanged; when no name is passed, the compiler fills in
 * the calling member's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Fenvaza.Simulator.SimulatorSettings.MvvmBase
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
