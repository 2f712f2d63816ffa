namespace SyveDex.ViewModel
{
    public class CounterSettingTemplateViewModel : BaseViewModel
    {
        public CounterSettingTemplateViewModel(string name)
        {
            throw new System.NotImplementedException();
        }
    }
}
