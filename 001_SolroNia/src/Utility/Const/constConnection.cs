/*
 * Holds the message shown when the app cannot reach its server.
 */
using Xamarin.Forms;

namespace SolroNia.Utility.Const
{
    public static class constConnection
    {
        public static readonly string CheckServer = "Can not connect to Server. Please check the network or select another server";
    }
}
