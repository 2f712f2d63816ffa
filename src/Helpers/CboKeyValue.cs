using SyveDex.ViewModel;

namespace SyveDex.Helpers
{
    /// <summary>
    /// A combo entry: the two-character code sent to or read from the device and its label.
    /// </summary>
    public class CboKeyValue : BaseViewModel
    {
        private string _key;
        private string _value;

        public CboKeyValue()
        {
        }

        public CboKeyValue(string key, string value)
        {
            _key = key;
            _value = value;
        }

        public string Key { get => _key; set { _key = value; OnPropertyChanged("Key"); } }
        public string Value { get => _value; set { _value = value; OnPropertyChanged("Value"); } }
    }
}
