// Värdprogrammets stand-in (inte Office): startar Outlook, Word eller Excel för Pyramid CRM Connect
// och tar sedan kommandon, ett per rad, från standard in. README beskriver start och kommandon.
using System;

namespace OfficeHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string kind = null, folder = null, version = "12.0", update = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--version") version = args[++i];
                else if (args[i] == "--update") update = args[++i];
                else if (kind == null) kind = args[i];
                else folder = args[i];
            }
            if (folder == null)
            {
                Console.Error.WriteLine("usage: OfficeHost.exe outlook|word|excel PYRAMIDFOLDER [--version 11.0] [--update FOLDER]");
                return 2;
            }

            Host host = new Host(kind, folder, version, update);
            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                host.Execute(line);
            }
            if (!host.Quit) host.Execute("quit");
            return 0;
        }
    }
}
