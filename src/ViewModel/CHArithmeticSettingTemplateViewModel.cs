namespace SyveDex.ViewModel
{
    public class CHArithmeticSettingTemplateViewModel : BaseViewModel
    {
        public CHArithmeticSettingTemplateViewModel(string name)
        {
            throw new System.NotImplementedException();
        }
    }
}
