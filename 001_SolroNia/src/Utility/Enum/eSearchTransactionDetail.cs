/*
 * Codes 0–3 pair own-or-all transactions with this-or-all terminals, while 4 selects a conditional
 * search.
 */
using System;

namespace SolroNia.Utility.Enum
{
    public enum eSearchTransactionDetail
    {
        GetMyTransactions_ThisTerminal = 0,
        GetAllTransactions_ThisTerminal = 1,
        GetMyTransactions_AllTerminal = 2,
        GetAllTransactions_AllTerminal = 3,
        GetTransactions_WithCondition = 4
    }
}
