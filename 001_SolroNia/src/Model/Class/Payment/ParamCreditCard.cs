using SolroNia.Model.Class.BatchSettelment;

namespace SolroNia.Model.Class.Payment
{
    /// <summary>
    /// Request values for a card operation on the terminal: the same fields as ParamsBatch.
    /// </summary>
    public class ParamCreditCard : ParamsBatch
    {
    }
}
