/*
 * Transaction status codes as short strings; being static readonly and not const, they cannot
 * serve as switch case labels.
 */
namespace SolroNia.Utility.Enum
{
    public class eTransactionStatus
    {
        public static readonly string OPER = "OPER";
        public static readonly string FIN = "FIN";
        public static readonly string CLO = "CLO";
        public static readonly string SLIPT = "SLIPT";
        public static readonly string CANR = "CANR";
        public static readonly string MER = "MER";
        public static readonly string REMER = "REMER";
    }
}
