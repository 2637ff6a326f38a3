namespace SolroNia.Utility
{
    /// <summary>
    /// One shared instance of T, made on first use.
    /// </summary>
    public static class Singleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }
}
