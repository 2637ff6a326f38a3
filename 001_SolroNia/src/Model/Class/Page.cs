namespace SolroNia.Model.Class
{
    /// <summary>
    /// Paging parameter: the first and last row to fetch.
    /// </summary>
    public class Page
    {
        public int Begin { get; set; }
        public int End { get; set; }
    }
}
