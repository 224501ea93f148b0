// Värdprogrammets stand-in (inte Office): spelar Outlook, Word eller Excel för Pyramid CRM Connect.
// Installerar tillägget i registret, skapar Connect och anropar det som Office gör, utför sedan
// användarens kommandon och skriver ut vad tillägget gjorde med värdens objekt.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using PyramidCRMConnect;

namespace OfficeHost
{
    public class Host
    {
        /// <summary>Where the host prints what happens.</summary>
        public static TextWriter Out = Console.Out;

        readonly Connect connect = new Connect();
        readonly OutlookApp outlook;
        readonly WordApp word;
        readonly ExcelApp excel;
        readonly Ribbon documentRibbon;

        public bool Quit { get; private set; }

        static Host()
        {
            Application.ThreadException += (sender, e) => Print("error in a window of the add-in: " + e.Exception.Message);
        }

        public Host(string kind, string pyramidFolder, string version, string updateFolder)
        {
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + typeof(Connect).GUID.ToString("B") + @"\InProcServer32"))
            {
                key.SetValue("PyramidFolder", pyramidFolder);
                if (updateFolder != null) key.SetValue("UpdateFolder", updateFolder);
                else key.DeleteValue("UpdateFolder", false);
            }

            object application;
            if (kind == "outlook") application = outlook = new OutlookApp(connect, version);
            else if (kind == "word") application = word = new WordApp();
            else if (kind == "excel") application = excel = new ExcelApp();
            else throw new ArgumentException("outlook, word or excel, not " + kind);

            Array custom = new object[0];
            // Office passes the add-in's COMAddIn object as the third argument; here it is null,
            // and OnStartupComplete, which Office calls once startup ends, is never called.
            connect.OnConnection(application, Extensibility.ext_ConnectMode.ext_cm_Startup, null, ref custom);

            if (outlook != null) outlook.ShowExplorer();
            else if (word != null) documentRibbon = new Ribbon(connect, "Microsoft.Word.Document", word.ActiveWindow);
            else documentRibbon = new Ribbon(connect, "Microsoft.Excel.Workbook", null); // Excels fönster läses inte av tillägget.
        }

        internal static void Print(string text)
        {
            Out.WriteLine(text);
        }

        public void Execute(string line)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) return;
            int space = line.IndexOf(' ');
            string command = (space < 0) ? line : line.Substring(0, space);
            string rest = (space < 0) ? "" : line.Substring(space + 1).Trim();
            string[] words = rest.Split(new[] { ' ' }, 2);
            try
            {
                if (command == "press") CurrentRibbon().Press(words[0], words.Length > 1 ? words[1] : null);
                else if (command == "type") CurrentRibbon().Type(words[0], words.Length > 1 ? words[1] : "");
                else if (command == "quit")
                {
                    if (outlook != null) outlook.RaiseQuit();
                    Array custom = new object[0];
                    // Office calls OnBeginShutdown before OnDisconnection at shutdown; this host
                    // goes straight to OnDisconnection.
                    connect.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
                    Quit = true;
                    Print("quit");
                }
                else if (!(outlook != null ? outlook.Execute(command, rest, rest.Split('|').Select(f => f.Trim()).ToArray())
                    : word != null ? word.Execute(command, rest) : excel.Execute(command, rest)))
                    Print("unknown command: " + command);
            }
            catch (Exception e)
            {
                Print("error: " + (e.InnerException ?? e).Message);
            }
        }

        Ribbon CurrentRibbon()
        {
            Ribbon ribbon = (outlook != null) ? outlook.InspectorRibbon : documentRibbon;
            if (ribbon == null) throw new InvalidOperationException("no ribbon here");
            return ribbon;
        }
    }
}
