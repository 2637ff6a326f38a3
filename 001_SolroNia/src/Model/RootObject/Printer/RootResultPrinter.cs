/*
 * Wraps a list of the shared ObResult result-and-message pairs for printer results.
 */
using System.Collections.Generic;

namespace SolroNia.Model.RootObject.Printer
{
    public class RootResultPrinter
    {
        public List<Payment.ObResult> ResultPrinter { get; set; }
    }
}
