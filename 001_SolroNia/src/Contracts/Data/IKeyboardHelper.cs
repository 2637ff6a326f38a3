namespace SolroNia.Contracts.Data
{
    /// <summary>
    /// Hides the soft keyboard; given by the platform head.
    /// </summary>
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
