using System.Windows.Input;

namespace SyveDex.ViewModel
{
    /// <summary>
    /// One entry of a unit's context menu; the view passes the unit as CommandParameter.
    /// </summary>
    public class MenuItemViewModel
    {
        public MenuItemViewModel(string header, ICommand command)
        {
            Header = header;
            Command = command;
        }

        public string Header { get; private set; }
        public ICommand Command { get; private set; }
    }
}
