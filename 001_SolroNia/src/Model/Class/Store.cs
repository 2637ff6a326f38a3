namespace SolroNia.Model.Class
{
    /// <summary>
    /// Store parameter of a request.
    /// </summary>
    public class Store
    {
        public string StoreID { get; set; }
    }
}
