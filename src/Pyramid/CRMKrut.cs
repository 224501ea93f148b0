/*
 * Wraps the krut32.dll runtime: the constructor starts it for one Pyramid folder, Login and Logout
 * keep a logged-in flag, and every action method turns its arguments into strings and runs one
 * named Pyramid function through KRUTCall. All those calls go through the private Call pair, which
 * passes the strings as argc and argv and reads any answer back from a 4096-character buffer.
 * Dates travel as yyyy-MM-dd, times as HH:mm and flags as "1" or "0", and an unset date becomes an
 * empty string. No method here checks IsLoggedIn before calling Pyramid.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace Pyramid
{
    /// <summary>
    /// Bryggan till Pyramid. Håller inloggningen, gör om tilläggets värden till det som Pyramid tar emot
    /// och når Pyramid bara genom dess runtime krut32.dll i Pyramidmappen.
    /// </summary>
    public class CRMKrut
    {
        /// <summary>
        /// CharSet.Ansi marshals each string argument as a narrow string in the system code page.
        /// </summary>
        [DllImport("krut32.dll", CharSet = CharSet.Ansi)]
        static extern int KRUTStart(string pyramidFolder);

        [DllImport("krut32.dll", CharSet = CharSet.Ansi)]
        static extern int KRUTLogin(int rememberPassword, int hideLogin, string language);

        [DllImport("krut32.dll")]
        static extern void KRUTLogout();

        /// <summary>
        /// Kör en namngiven Pyramidfunktion. Ger 0 när den avbröts eller inte fann något, annars 1; svaret hamnar i result.
        /// </summary>
        [DllImport("krut32.dll", CharSet = CharSet.Ansi)]
        static extern int KRUTCall(IntPtr parentWindow, string function, int argc, string[] argv, StringBuilder result, int resultSize);

        /// <summary>
        /// Kept exactly as given, and the constructor passes the same value to KRUTStart.
        /// </summary>
        public readonly string PyramidFolder;

        /// <summary>
        /// Only Login and Logout write this flag, and Call neither reads nor changes it.
        /// </summary>
        private bool isLoggedIn;

        /// <summary>
        /// Throwing on a zero result means no instance exists without a started runtime.
        /// </summary>
        public CRMKrut(string pyramidFolder)
        {
            PyramidFolder = pyramidFolder;
            if (KRUTStart(pyramidFolder) == 0)
                throw new Exception("Pyramid kunde inte startas i " + pyramidFolder);
        }

        public bool IsLoggedIn
        {
            get { return isLoggedIn; }
        }

        public void Login(bool rememberPassword, bool hideLogin, string language)
        {
            // The flag is overwritten on every attempt, so a failed or cancelled login after a
            // successful one leaves it false.
            isLoggedIn = KRUTLogin(rememberPassword ? 1 : 0, hideLogin ? 1 : 0, language) != 0;
        }

        public void Logout()
        {
            // KRUTLogout returns nothing, so the flag is cleared unconditionally once it has run.
            KRUTLogout();
            isLoggedIn = false;
        }

        public bool GetEmailDefaultPath(IntPtr parentWindow, out string path)
        {
            return Call(parentWindow, "GetEmailDefaultPath", out path);
        }

        public void CopyMail(IntPtr parentWindow, string addresses, string entryID, string subject, string body, string msgFile, bool sent)
        {
            // The sent flag travels as the last of six arguments, as "1" or "0".
            Call(parentWindow, "CopyMail", addresses, entryID, subject, body, msgFile, Flag(sent));
        }

        public void CopyTask(IntPtr parentWindow, string entryID, string subject, string body, string importance, DateTime startDate)
        {
            // An unset startDate (new DateTime()) reaches Pyramid as an empty string, so a task
            // without a date logs as "CopyTask(... | L | )".
            Call(parentWindow, "CopyTask", entryID, subject, body, importance, Date(startDate));
        }

        /// <summary>
        /// Both branches send ten arguments. For example, an all-day event from 2026-12-10 to
        /// 2026-12-12 goes as start 2026-12-10, end 2026-12-11 and two empty times, while a 10:00
        /// to 11:30 meeting on 2026-12-10 sends both dates together with their times.
        /// </summary>
        public void CopyAppointment(IntPtr parentWindow, string entryID, string subject, string body, string importance,
            string location, bool allDayEvent, DateTime start, DateTime end)
        {
            // En heldagshändelse slutar vid midnatt dagen efter i Outlook; Pyramid vill ha sista dagen och inga klockslag.
            if (allDayEvent)
                Call(parentWindow, "CopyAppointment", entryID, subject, body, importance, location, Flag(true),
                    Date(start), "", Date(end.AddDays(-1)), "");
            else
                Call(parentWindow, "CopyAppointment", entryID, subject, body, importance, location, Flag(false),
                    Date(start), Time(start), Date(end), Time(end));
        }

        public void CopyDocNoReference(IntPtr parentWindow, string fileName)
        {
            Call(parentWindow, "CopyDocNoReference", fileName);
        }

        /// <summary>
        /// The return value comes straight from KRUTCall, so false means the pick was cancelled or
        /// found nothing, and email then holds whatever the buffer contains.
        /// </summary>
        public bool PickContactEmail(IntPtr parentWindow, out string email)
        {
            return Call(parentWindow, "PickContactEmail", out email);
        }

        public bool PickCustomerEmail(IntPtr parentWindow, out string email)
        {
            return Call(parentWindow, "PickCustomerEmail", out email);
        }

        public bool PickStaffEmail(IntPtr parentWindow, out string email)
        {
            return Call(parentWindow, "PickStaffEmail", out email);
        }

        public void NewActivity(IntPtr parentWindow)
        {
            Call(parentWindow, "NewActivity");
        }

        public void Calendar(IntPtr parentWindow)
        {
            Call(parentWindow, "Calendar");
        }

        public void SearchContact(IntPtr parentWindow)
        {
            Call(parentWindow, "SearchContact");
        }

        public void ContactCentral(IntPtr parentWindow, string addresses)
        {
            Call(parentWindow, "ContactCentral", addresses);
        }

        public void StaffCentral(IntPtr parentWindow, string addresses)
        {
            Call(parentWindow, "StaffCentral", addresses);
        }

        public void CustomerCentral(IntPtr parentWindow, string addresses)
        {
            Call(parentWindow, "CustomerCentral", addresses);
        }

        public void SupplierCentral(IntPtr parentWindow, string addresses)
        {
            Call(parentWindow, "SupplierCentral", addresses);
        }

        /// <summary>
        /// The two SMS overloads differ only in argument count: none, or the single address.
        /// </summary>
        public void SMS(IntPtr parentWindow)
        {
            Call(parentWindow, "SMS");
        }

        public void SMS(IntPtr parentWindow, string address)
        {
            Call(parentWindow, "SMS", address);
        }

        public void NewContact(IntPtr parentWindow)
        {
            Call(parentWindow, "NewContact");
        }

        public void NewContact(IntPtr parentWindow, string address)
        {
            Call(parentWindow, "NewContact", address);
        }

        public void ActivityStudio(IntPtr parentWindow)
        {
            Call(parentWindow, "ActivityStudio");
        }

        public void FolderStudio(IntPtr parentWindow)
        {
            Call(parentWindow, "FolderStudio");
        }

        /// <summary>
        /// Overload resolution sends calls that have an out argument here and all others to the
        /// void overload below. args may be empty, which gives argc 0.
        /// </summary>
        private static bool Call(IntPtr parentWindow, string function, out string result, params string[] args)
        {
            StringBuilder buffer = new StringBuilder(4096);
            // The builder's capacity is passed as the result size, so the answer is limited to the
            // 4096 characters of this buffer.
            bool done = KRUTCall(parentWindow, function, args.Length, args, buffer, buffer.Capacity) != 0;
            // The result is read even when the call reports 0, so callers must check the returned
            // flag rather than the text.
            result = buffer.ToString();
            return done;
        }

        /// <summary>
        /// Runs the function and drops its answer, which is what the action methods that return
        /// void need.
        /// </summary>
        private static void Call(IntPtr parentWindow, string function, params string[] args)
        {
            string result;
            Call(parentWindow, function, out result, args);
        }

        /// <summary>
        /// Datum som Pyramid tar det; new DateTime() betyder inget datum.
        /// </summary>
        private static string Date(DateTime date)
        {
            // new DateTime() is 0001-01-01 00:00. Any other value, such as 10 Dec 2026, gives
            // "2026-12-10" whatever the current culture is.
            return (date == new DateTime()) ? "" : date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static string Time(DateTime time)
        {
            // Uses the 24-hour clock with the invariant culture, so 10:00 stays "10:00" and 23:30
            // stays "23:30" on any system.
            return time.ToString("HH:mm", CultureInfo.InvariantCulture);
        }

        private static string Flag(bool value)
        {
            return value ? "1" : "0";
        }
    }
}
