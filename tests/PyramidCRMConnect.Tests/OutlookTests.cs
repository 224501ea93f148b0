/*
 * Drives Outlook sessions through OfficeSession and checks three results: what the host printed,
 * the lines in krut32.log and the texts of closed dialogs. The first number in each log entry is
 * the parent window handle as the host shows it: 257 comes from explorer buttons and 513 upward
 * from inspectors, as in "inspector 1 (window 513)". Many asserts skip the leading log lines,
 * which hold the Start call and, where one happened, the first Login.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace PyramidCRMConnect.Tests
{
    public class OutlookTests
    {
        [Fact]
        public void MissingPyramidFolderStopsTheStart()
        {
            using (var s = new OfficeSession())
            {
                // A folder that doesn't exist ends the start with a single dialog and no bars at
                // all.
                s.Start("outlook", pyramidFolder: "/finns/inte");
                Assert.Equal("no bars\n", s.Do("bars"));
                Assert.Equal(new[] { "Pyramidmappen (/finns/inte) kan inte hittas.\n\nStart av Pyramid CRM Connect avbryts." }, s.Dialogs);
            }
        }

        [Fact]
        public void StartUpdatesNewerFilesStartsPyramidAndLogsInWithAutoLogin()
        {
            string installFolder = Path.GetDirectoryName(typeof(Connect).Assembly.Location);
            string installed = Path.Combine(installFolder, "PyramidCRMConnect.pdb");
            // Only AutoLogin is set, so the login at start logs remember=0 and hide=0.
            using (var s = new OfficeSession("AutoLogin=True"))
            {
                string update = Path.Combine(s.PyramidFolder, "Uppdatering");
                s.Write("Uppdatering/PyramidCRMConnect.pdb", "ny pdb");
                // Dating the update file a minute ahead makes it newer than the installed one, so
                // the start copies it over.
                File.SetLastWriteTime(Path.Combine(update, "PyramidCRMConnect.pdb"), DateTime.Now.AddMinutes(1));
                byte[] before = File.ReadAllBytes(installed);
                try
                {
                    s.Start("outlook", updateFolder: update);
                    Assert.Equal("ny pdb", File.ReadAllText(installed));
                    // The replaced file remains as exactly one OLD_* copy in the install folder.
                    Assert.Single(Directory.GetFiles(installFolder, "OLD_*"));
                    Assert.Equal(new[] { "Start(" + s.PyramidFolder + ")", "Login(remember=0 | hide=0 | sv)" }, s.Log);

                    // Nästa start tar bort den gamla kopian.
                    s.Do("quit");
                    s.Start("outlook");
                    Assert.Empty(Directory.GetFiles(installFolder, "OLD_*"));
                }
                finally
                {
                    // Restores the installed pdb so that later tests see the same file.
                    File.WriteAllBytes(installed, before);
                }
                Assert.Empty(s.Dialogs);
            }
        }

        [Fact]
        public void ToolbarButtonsLogInWhenNeededAndReachPyramidWithTheExplorersWindow()
        {
            using (var s = new OfficeSession("RememberPassword=True"))
            {
                s.Start("outlook");
                Assert.Equal("toolbar Pyramid: Logga in, Logga ut, Kopiera till Pyramid, Ny aktivitet, Kalender, Sök kontakt, Kontaktcentral, "
                    + "Personalcentral, Kundcentral, Leverantörscentral, SMS, Ny kontakt, Aktivitetsstudio, Mappstudio\n", s.Do("bars"));
                // With nobody logged in, the first click logs in before NewActivity runs. After
                // Logga ut, the Mappstudio click logs in again, as the expected log shows.
                s.Do("click Ny aktivitet", "click Kontaktcentral", "click SMS", "click Logga ut", "click Mappstudio");
                Assert.Equal(new[] { "Login(remember=1 | hide=0 | sv)", "NewActivity(257)", "ContactCentral(257 | )", "SMS(257)",
                    "Logout()", "Login(remember=1 | hide=0 | sv)", "FolderStudio(257)" }, s.Log.Skip(1));
                Assert.Empty(s.Dialogs);
            }
        }

        [Fact]
        public void MenuInsteadOfToolbarAndOptionsRebuildItInEnglish()
        {
            using (var s = new OfficeSession("ShowMenuInstead=True"))
            {
                s.Start("outlook");
                // ShowMenuInstead puts the same commands in a Pyramid menu rather than on a
                // toolbar.
                Assert.StartsWith("menu Pyramid: Logga in, Logga ut, Kopiera till Pyramid,", s.Do("bars"));
                string page = s.Do("options");
                Assert.Contains("Pyramid CRM Connect\nVersion 1.0.0.0\nFenbezo\n" + s.PyramidFolder + " \n", page);

                s.Do("set engelska");
                // Choosing English marks the page dirty, and applying saves Language=en and
                // rebuilds the menu in English.
                Assert.Equal("dirty: True\n", s.Do("apply"));
                Assert.Equal("en", Registry.GetValue(@"HKEY_CURRENT_USER\Software\Fenbezo\PyramidCRMConnect", "Language", null));
                Assert.StartsWith("menu Pyramid: Log in, Log out, Copy to Pyramid,", s.Do("bars"));
                // Only one menu line remains after the rebuild, so the old menu was replaced
                // rather than added to.
                Assert.Single(s.Do("bars").Split('\n'), line => line.StartsWith("menu"));
                // A second apply with no change reports dirty False.
                Assert.Equal("dirty: False\n", s.Do("apply"));
                Assert.Empty(s.Dialogs);
            }
        }

        [Fact]
        public void CopiesTasksAndAppointmentsWithPyramidsDates()
        {
            using (var s = new OfficeSession())
            {
                s.Start("outlook");
                // Importance high maps to H and low to L, and the date none gives an empty date.
                // The all-day event ending 2026-12-12 logs its last day, 2026-12-11, with empty
                // times, while the timed meeting keeps 10:00 and 11:30.
                s.Do("task Ring kund | Om offerten | high | 2026-12-10", "click Kopiera till Pyramid",
                    "task Utan datum | | low | none", "click Kopiera till Pyramid",
                    "appointment Mässa | Älvsjö | 2026-12-10 | 2026-12-12 | allday", "open", "press CopyToPyramid", "close",
                    "appointment Möte | Rum 1 | 2026-12-10 10:00 | 2026-12-10 11:30", "open", "press CopyToPyramid");
                // Each appointment is copied from its own inspector, so they log windows 513 and
                // 514, while tasks copied from the explorer log 257.
                Assert.Equal(new[] {
                    "CopyTask(257 | E1 | Ring kund | Om offerten | H | 2026-12-10)",
                    "CopyTask(257 | E2 | Utan datum |  | L | )",
                    "CopyAppointment(513 | E3 | Mässa |  | N | Älvsjö | 1 | 2026-12-10 |  | 2026-12-11 | )",
                    "CopyAppointment(514 | E4 | Möte |  | N | Rum 1 | 0 | 2026-12-10 | 10:00 | 2026-12-10 | 11:30)" }, s.Log.Skip(2));
                Assert.Empty(s.Dialogs);
            }
        }

        [Fact]
        public void MailWithoutMailArchiveIsNotCopied()
        {
            using (var s = new OfficeSession())
            {
                // Unlike the SendAndCopy test, no Mailarkiv folder is written here, and the last
                // log line shows that no CopyMail followed the path query.
                s.Start("outlook");
                s.Do("mail Hej", "click Kopiera till Pyramid");
                Assert.Equal("GetEmailDefaultPath(257)", s.Log.Last());
                Assert.Empty(s.Dialogs);
            }
        }

        [Fact]
        public void PicksRecipientsOfTheButtonsTypeFromPyramid()
        {
            using (var s = new OfficeSession())
            {
                // register.txt lists entries as a type, an address and an optional name, and two
                // of the entries are contacts.
                s.Write("register.txt", "contact anna@firma.se Anna Andersson\ncustomer kund@ab.se\ncontact bo@firma.se\n");
                s.Start("outlook");
                s.Do("compose Offert");
                // Both contact addresses land in To and are resolved, while the customer button
                // puts its one address in Bcc.
                Assert.Equal("To: anna@firma.se (resolved)\nTo: bo@firma.se (resolved)\n", s.Do("press ToContact"));
                Assert.Equal("Bcc: kund@ab.se (resolved)\n", s.Do("press BccCustomer"));
                // No staff entry exists, so CcStaff adds nothing, yet PickStaffEmail is still
                // logged.
                Assert.Equal("", s.Do("press CcStaff"));
                Assert.Equal(new[] { "PickContactEmail(513)", "PickCustomerEmail(513)", "PickStaffEmail(513)" }, s.Log.Skip(2));
                Assert.Empty(s.Dialogs);
            }
        }

        [Fact]
        public void SendAndCopyCatchesTheSentMailUnlessTheSendFailed()
        {
            using (var s = new OfficeSession())
            {
                s.Write("register.txt", "contact anna@firma.se\n");
                s.Write("Mailarkiv/.keep", "");
                s.Start("outlook");

                // With no recipients the send fails, the error dialog appears, and no copy is
                // made.
                s.Do("compose Utan mottagare", "press SendAndCopy");
                Assert.Equal(new[] { "Det gick inte att skicka meddelandet.\n(There must be at least one name in the To, Cc or Bcc box.)" }, s.Dialogs);
                // A later plain send, after a recipient is added, goes to Sent Items without a
                // path query, so the failed SendAndCopy left nothing waiting.
                Assert.Contains("mail \"Utan mottagare\" sent\nmoved to Sent Items\n", s.Do("press ToContact", "send"));
                Assert.DoesNotContain("GetEmailDefaultPath(257)", s.Log);

                s.Dialogs.Clear();
                s.Do("compose Offert", "press ToContact", "press SendAndCopy");
                // The second message has a recipient, so its copy starts with the path query.
                Assert.Equal("GetEmailDefaultPath(257)", s.Log.Last());
                // Kopian når .msg-filen i arkivet och sedan MAPI, som inte finns här: tilläggets eget felfönster.
                Assert.Single(Directory.GetFiles(Path.Combine(s.PyramidFolder, "Mailarkiv"), "*.msg"));
                Assert.Single(s.Dialogs);
            }
        }

        [Fact]
        public void ErrorBoxShowsTheDetailsOfAFailure()
        {
            using (var s = new OfficeSession())
            {
                // Inspektorn för en anteckning släpps med Marshal.ReleaseComObject, som på Mono avvisar värdens objekt.
                s.Start("outlook").Do("note Kom ihåg", "open");
                // The single dialog is the add-in's error box, holding the exception's assembly,
                // message, type, ParamName, the failing event and the Outlook version.
                string box = Assert.Single(s.Dialogs);
                Assert.StartsWith("mscorlib", box);
                Assert.Contains("Value must be a Com object.", box);
                Assert.Contains("\n\nArgumentException\nParamName: o\n", box);
                Assert.Contains("NewInspector", box);
                Assert.Contains("Outlookversion: 12.0", box);
                // After the failure no bars are present.
                Assert.Equal("no bars\n", s.Do("bars"));
            }
        }

        [Fact]
        public void InspectorCommandBarsBeforeOutlook2007()
        {
            using (var s = new OfficeSession())
            {
                s.Write("register.txt", "staff ola@firma.se\n");
                // With version 11.0 inspectors get command bars: a task inspector gets just the
                // copy button and a compose inspector gets four buttons.
                s.Start("outlook", "11.0");
                s.Do("task Ring kund | | normal | none");
                Assert.Equal("inspector 1 (window 513)\n", s.Do("open"));
                Assert.Equal("toolbar Pyramid: Kopiera till Pyramid\n", s.Do("bars"));
                s.Do("click Kopiera till Pyramid", "close", "compose Offert");
                Assert.Equal("toolbar Pyramid: Kontakt, Kund, Personal, Skicka och kopiera\n", s.Do("bars"));
                Assert.Equal("To: ola@firma.se (resolved)\n", s.Do("click Personal"));
                // The task is copied from inspector 513, and the compose window is the second
                // inspector, 514.
                Assert.Equal(new[] { "CopyTask(513 | E1 | Ring kund |  | N | )", "PickStaffEmail(514)" }, s.Log.Skip(2));
                Assert.Empty(s.Dialogs);
            }
        }

        [Fact]
        public void QuitLogsOutOnlyWhenLoggedIn()
        {
            using (var s = new OfficeSession())
            {
                // Without a login, quitting logs no Logout.
                s.Start("outlook").Do("quit");
                Assert.DoesNotContain("Logout()", s.Log);
                s.Start("outlook").Do("click Logga in", "quit");
                // Skip(2) drops the Start lines of both runs, leaving the clicked login and the
                // Logout at quit.
                Assert.Equal(new[] { "Login(remember=0 | hide=0 | sv)", "Logout()" }, s.Log.Skip(2));
                Assert.Empty(s.Dialogs);
            }
        }
    }
}
