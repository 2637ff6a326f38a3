namespace SolroNia.Contracts.Data
{
    /// <summary>
    /// Name and version of the installed app, given by the platform head.
    /// </summary>
    public interface IAppService
    {
        string GetNameOfApp();

        string GetVersionNumber();
    }
}
