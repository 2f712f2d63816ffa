using SyveDex.Helpers;
using log4net;
using System.ComponentModel;

namespace SyveDex.ViewModel
{
    /// <summary>
    /// Base of view models and bindable entities: change notification, a shared logger and
    /// Dispose from BaseClass.
    /// </summary>
    public class BaseViewModel : BaseClass, INotifyPropertyChanged
    {
        protected static readonly ILog _logger = LogManager.GetLogger(typeof(BaseViewModel));

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
