// Stands in for the Android platform head (no Android here): MainActivity. Starts the app in
// the console and reads commands, one a line, from stdin (typed or piped); see Host.Run.
using System;

namespace FormsHost
{
    public static class Program
    {
        /// <summary>
        /// Unlike an Android MainActivity, which the platform starts and drives through its
        /// lifecycle, this is a console entry point: it exits with 2 on bad arguments and with 0
        /// after quit or at the end of input.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "--data")
            {
                Environment.SetEnvironmentVariable(Stubs.Shared.JsonFileStore.DataFolderVariable, args[1]);
            }
            else if (args.Length > 0)
            {
                Console.Error.WriteLine("usage: FormsHost [--data <folder>]   (commands on stdin: show, tap <name or text>, type <name> <text>, select <list> <index>, answer <button>, back, wait <seconds>, quit)");
                return 2;
            }

            bool interactive = !Console.IsInputRedirected;
            Host.Setup();
            Host.Start();
            Console.Write(Host.Run("show"));
            while (true)
            {
                if (interactive)
                {
                    Console.Write("> ");
                }

                string line = Console.ReadLine();
                if (line == null)
                {
                    line = "quit";
                }

                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                if (!interactive)
                {
                    Console.WriteLine("> " + line);
                }

                Console.Write(Host.Run(line));
                if (line.Equals("quit", StringComparison.OrdinalIgnoreCase))
                {
                    return 0;
                }
            }
        }
    }
}
