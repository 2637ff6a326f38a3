namespace SolroNia.Model.Class.Payment
{
    /// <summary>
    /// A customer signature to save: the transaction ID and the image as Base64 text.
    /// </summary>
    public class ParamSaveSignturePad
    {
        public string ID { get; set; }
        public string Base64String { get; set; }
    }
}
