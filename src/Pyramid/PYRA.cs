/*
 * Declares a callback type for login changes and a node struct. By its pointer fields, each node
 * links into a tree: it has a parent, a first and last child, and a previous and next sibling.
 */
using System;
using System.Runtime.CompilerServices;

namespace Pyramid
{
    public delegate void LoginChangedHandler(bool isLoggedIn);

    struct MH
    {
        int sign;
        unsafe MH *parent;
        unsafe MH *cfirst;
        unsafe MH *clast;
        unsafe MH *prev;
        unsafe MH *next;
        int iCustom;
        int nMaxCtrlID;
        int nUserPath;
        int iMode;
        int iFlags;
        int iModeflags;
        uint dwEventFlags;
        unsafe void *hInst;
        IntPtr hWnd;
        /// <summary>
        /// Only hDlg, vap and uip are public, so managed code can read only these fields.
        /// </summary>
        public IntPtr hDlg;
        unsafe void *hStatusBar;
        unsafe void *lpDlgProc;
        int iDialogStatusMode;
        int iDefPushButton;
        int iStatusBarHeight;
        public unsafe void *vap;
        public unsafe UI *uip;
    };
}
