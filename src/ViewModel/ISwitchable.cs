/*
 * Declares a contract for objects that take an arbitrary state object.
 */
namespace SyveDex.ViewModel
{
    public interface ISwitchable
    {
        void UtilizeState(object state);
    }
}
