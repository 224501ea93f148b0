/*
 * Defines the connection contract for Office add-ins. The host passes its application object and a
 * connect mode to OnConnection and a removal reason to OnDisconnection. The other three methods
 * are notifications that carry only the custom array.
 */
namespace Extensibility
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("289E9AF1-4973-11D1-AE81-00A0C90F26F4")]
    public enum ext_ConnectMode
    {
        /// <summary>
        /// The numeric values are fixed by the COM contract, so they must not change, although the
        /// members are not listed in numeric order.
        /// </summary>
        ext_cm_AfterStartup = 0,
        ext_cm_CommandLine = 3,
        ext_cm_External = 2,
        ext_cm_Solution = 4,
        ext_cm_Startup = 1,
        ext_cm_UISetup = 5
    }

    [Guid("289E9AF2-4973-11D1-AE81-00A0C90F26F4")]
    public enum ext_DisconnectMode
    {
        ext_dm_HostShutdown = 0,
        ext_dm_SolutionClosed = 3,
        ext_dm_UISetupComplete = 2,
        ext_dm_UserClosed = 1
    }

    [ComImport]
    [Guid("B65AD801-ABAF-11D0-BB8B-00A0C90F2744")]
    internal interface IDTExtensibility2
    {
        /// <summary>
        /// Application and AddInInst arrive as IDispatch pointers, and custom is a SAFEARRAY passed
        /// by reference.
        /// </summary>
        [DispId(1)]
        void OnConnection([MarshalAs(UnmanagedType.IDispatch)] object Application, ext_ConnectMode ConnectMode, [MarshalAs(UnmanagedType.IDispatch)] object AddInInst, [MarshalAs(UnmanagedType.SafeArray)] ref Array custom);
        [DispId(2)]
        void OnDisconnection(ext_DisconnectMode RemoveMode, [MarshalAs(UnmanagedType.SafeArray)] ref Array custom);
        [DispId(3)]
        void OnAddInsUpdate([MarshalAs(UnmanagedType.SafeArray)] ref Array custom);
        [DispId(4)]
        void OnStartupComplete([MarshalAs(UnmanagedType.SafeArray)] ref Array custom);
        [DispId(5)]
        void OnBeginShutdown([MarshalAs(UnmanagedType.SafeArray)] ref Array custom);
    }
}
