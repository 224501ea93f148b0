using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PyramidCRMConnect
{
    /// <summary>
    /// Static state holds one saved focus at a time, so each successful SetFocusToControl
    /// overwrites it.
    /// </summary>
    class WindowFocus
    {
        static IntPtr oldFocusWnd;

        private delegate bool WindowEnumDelegate(IntPtr hWnd, int lParam);

        [DllImport("user32.dll")]
        private static extern int EnumChildWindows(IntPtr hWndParent, WindowEnumDelegate lpEnumFunc, int lParam);

        [DllImport("user32.dll")]
        private static extern int GetDlgCtrlID(IntPtr hWndCtrl);

        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Sätt fokus till en barnkontroll av formuläret med angiven parentWindow.
        /// Barnkontrollen ska ha ett visst kontroll-ID.
        /// </summary>
        public static void SetFocusToControl(IntPtr parentWindow, int controlID)
        {
            // Enumeration covers all descendants, not only direct children. The first window with
            // the ID gets focus; if none matches, focus and the saved handle stay unchanged.
            EnumChildWindows(parentWindow, new WindowEnumDelegate(EnumChildWindowsCallback), controlID);
        }

        /// <summary>
        /// Återställ fokuset till det som det var med senaste SetFocusToControl
        /// </summary>
        public static void RestoreFocus()
        {
            // Restores whatever the last match saved. Before any match this is IntPtr.Zero.
            SetFocus(oldFocusWnd);
        }

        private static bool EnumChildWindowsCallback(IntPtr hWnd, int lParam)
        {
            // A controlID of 0 also matches any descendant whose ID is 0.
            int dlgCtrlID = GetDlgCtrlID(hWnd);

            // Kolla om det är rätt kontroll-ID:
            if (dlgCtrlID == lParam)
            {
                // Sätt fokus till hWnd och spara det gamla fokuset så det går att återställa
                // med RestoreFocus() sedan:
                oldFocusWnd = SetFocus(hWnd);

                // Vi har hittat rätt kontroll, avbryt enumereringen:
                return false;
            }

            // Fortsätt enumerera barnkontrollerna:
            return true;
        }
    }
}
