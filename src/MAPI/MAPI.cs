using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace MAPI
{
	internal class Mapi32
	{
		#region External Structures

		/// <summary>
		/// Each tag packs the property ID in the high 16 bits and the value type in the low 16
		/// bits, so BODY_HTML_A and BODY_HTML_BIN share ID 0x1013 and differ only in type.
		/// </summary>
		internal enum PR: uint
		{
			DISPLAY_NAME_A = 0x3001001E,			// 805371934
			SENDER_EMAIL_ADDRESS_A = 0x0C1F001E,	// 203358238
			SENDER_ENTRYID = 0x0C190102,			// 202965250
			SENDER_ADDRTYPE_A = 0x0C1E001E,			// 203292702
			RECIPIENT_TYPE = 0x0C150003,			// 202702851
			ADDRTYPE_A = 0x3002001E,				// 805437470
			EMAIL_ADDRESS_A = 0x3003001E,			// 805503006
			ENTRYID = 0x0FFF0102,					// 268370178
			EMS_AB_PROXY_ADDRESSES = 0x800F101E,	// 2148470814
			BODY_HTML_A = 0x1013001E,
			BODY_HTML_BIN = 0x10130102,
			BODY_A = 0x1000001E
		}

		/// <summary>
		/// Logon flags
		/// </summary>
		[Flags]
		internal enum LogonFlags : uint
		{
			/// <summary>
			/// The default value.
			/// </summary>
			None = 0,

			/// <summary>
			/// Display the logon UI to prompt the user to select a profile
			/// </summary>
			LOGON_UI = 0x00000001,

			/// <summary>
			/// Always create a new session. Without this flag, MAPILogonEx checks the multiple session architecture to ensure that there are no other callers in the same process context before it makes a new session object.
			/// </summary>
			NEW_SESSION = 0x00000002,

			/// <summary>
			/// Allow multiple sessions or profiles to be open at the same time.
			/// </summary>
			ALLOW_OTHERS = 0x00000008,

			/// <summary>
			/// Open the default profile, ignoring the profile name provided by the lpszProfileName parameter.
			/// </summary>
			EXPLICIT_PROFILE = 0x00000010,

			/// <summary>
			/// MAPI can use the extended MAPI features of Exchange Server
			/// </summary>
			EXTENDED = 0x00000020,

			/// <summary>
			/// Force the MAPI subsystem to download all messages from the server before it returns control to the caller
			/// </summary>
			FORCE_DOWNLOAD = 0x00001000,

			/// <summary>
			/// Always display the service configuration dialog box
			/// </summary>
			SERVICE_UI_ALWAYS = 0x00002000,

			/// <summary>
			/// Prevent the default mail client from starting. When writing stand-alone code to read or manage a message store, call MAPILogonEx and specify this flag to prevent opening the default e-mail program.
			/// </summary>
			NO_MAIL = 0x00008000,

			/// <summary>
			/// Display the Enter Password dialog box if a password is needed before the default message profile can be established.
			/// </summary>
			PASSWORD_UI = 0x00020000,

			/// <summary>
			/// Insert a half-second pause between each message download. Use only if the folders are not displayed properly when they are opened.
			/// </summary>
			TIMEOUT_SHORT = 0x00100000
		}

		#endregion

		/// <summary>
		/// PreserveSig=false turns a failing HRESULT into an exception and returns the final out
		/// parameter, here the session.
		/// </summary>
		[DllImport("mapi32.dll", CharSet=CharSet.Ansi, PreserveSig=false)] 
		internal static extern IMAPISession MAPILogonEx(IntPtr UIHandle, 
			String profileName, 
			String password,
			LogonFlags flags);

		[DllImport("mapi32.DLL", EntryPoint="HrGetOneProp@12", CharSet=CharSet.Ansi, PreserveSig=false)]
		internal static extern unsafe IntPtr HrGetOneProp(IMAPIProp pmp, PR ulPropTag);

		[DllImport("mapi32.DLL", CharSet=CharSet.Ansi)]
		internal static extern unsafe void MAPIFreeBuffer(void* lpBuffer);

		[DllImport("mapi32.DLL", CharSet=CharSet.Ansi)]
		internal static extern void MAPIFreeBuffer(IntPtr lpBuffer);

		/// <summary>
		/// PreserveSig keeps its default, so the pointer comes back directly; null means the tag is
		/// absent from the cprop entries.
		/// </summary>
		[DllImport("mapi32.DLL", EntryPoint="PpropFindProp@12", CharSet=CharSet.Ansi)]
		internal static extern unsafe SPropValue* PpropFindProp( 
			SPropValue* rgprop,
			uint cprop,
			PR ulPropTag);

		[DllImport("mapi32.dll", EntryPoint="OpenIMsgOnIStg@44", CharSet=CharSet.Ansi, PreserveSig=false)] 
		internal static extern IMessage OpenIMsgOnIStg (
			IntPtr lpMsgSess,
			IntPtr lpAllocateBuffer,
			IntPtr lpAllocateMore,
			IntPtr lpFreeBuffer,
			IMalloc lpmalloc,
			IntPtr lpMapiSup,
			IStorage lpStg, 
			IntPtr lpfMsgCallRelease,
			uint ulCallerData,
			uint ulFlags);

		[DllImport("mapi32.dll", EntryPoint="MAPIGetDefaultMalloc@0")] 
		internal static extern IMalloc MAPIGetDefaultMalloc();

		/// <summary>
		/// The returned row set must be released with FreeProws.
		/// </summary>
		[DllImport("mapi32.dll", EntryPoint="HrQueryAllRows@24", PreserveSig=false)] 
		internal static extern unsafe SRowSet* HrQueryAllRows(
			IMAPITable ptable,
			SPropTagArray* ptaga,
			IntPtr pres,
			IntPtr psos,
			int crowsMax);

		[DllImport("mapi32.dll", EntryPoint="FreeProws@4")] 
		internal static extern unsafe void FreeProws(SRowSet* prows);
	}

	internal class Ole32
	{
		/// <summary>
		/// DIRECT, READ and FAILIFTHERE are zero, so they are implied whenever their bits are clear
		/// and cannot be tested with a bitwise AND.
		/// </summary>
		[Flags]
		internal enum STGM : uint
		{
			DIRECT             = 0x00000000,
			TRANSACTED         = 0x00010000,
			SIMPLE             = 0x08000000,
			READ               = 0x00000000,
			WRITE              = 0x00000001,
			READWRITE          = 0x00000002,
			/// <summary>
			/// The SHARE_* values form one field, not independent bits: SHARE_DENY_WRITE |
			/// SHARE_EXCLUSIVE gives 0x30, which is SHARE_DENY_READ.
			/// </summary>
			SHARE_DENY_NONE    = 0x00000040,
			SHARE_DENY_READ    = 0x00000030,
			SHARE_DENY_WRITE   = 0x00000020,
			SHARE_EXCLUSIVE    = 0x00000010,
			PRIORITY           = 0x00040000,
			DELETEONRELEASE    = 0x04000000,
			NOSCRATCH          = 0x00100000,
			CREATE             = 0x00001000,
			CONVERT            = 0x00020000,
			FAILIFTHERE        = 0x00000000
		}

		[Flags]
		internal enum STGC : uint
		{
			DEFAULT                            = 0,
			OVERWRITE                          = 1,
			ONLYIFCURRENT                      = 2,
			DANGEROUSLYCOMMITMERELYTODISKCACHE = 4,
			CONSOLIDATE                        = 8
		}

		[DllImport("ole32.dll", EntryPoint="StgCreateDocfile", CharSet=CharSet.Unicode, PreserveSig=false)]
		internal static extern IStorage StgCreateDocfile (
			String	pwcsName,
			STGM	grfMode,
			uint	reserved);

		/// <summary>
		/// LPStruct passes the Guid by reference.
		/// </summary>
		[DllImport("ole32.dll", EntryPoint="WriteClassStg", PreserveSig=false)]
		internal static extern void WriteClassStg (
			IStorage	pStg,
			[MarshalAs(UnmanagedType.LPStruct)]Guid	rclsid);
	}

	internal class Kernel32
	{
		[DllImport("kernel32.dll", EntryPoint="LoadLibrary", SetLastError=true)]
		internal static extern IntPtr LoadLibrary(string lpFileName);
		
		/// <summary>
		/// GetProcAddress has no A/W variants, so the name is matched exactly.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=CharSet.Ansi, ExactSpelling=true)]
		internal static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

	}
}
