/*
 * Declares Office ribbon COM interfaces, bound by GUID and called by dispatch ID: the host asks
 * IRibbonExtensibility for UI markup, passes IRibbonControl to callbacks, and IRibbonUI redraws
 * all controls or one.
 */
using System;
using System.Runtime.InteropServices;

namespace Office
{
    [ComImport]
    [Guid("000C0395-0000-0000-C000-000000000046")]
    public interface IRibbonControl
    {
        [DispId(1)]
        string Id { get; }
        [DispId(2)]
        object Context { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [DispId(3)]
        string Tag { get; }
    }

    [ComImport]
    [Guid("000C0396-0000-0000-C000-000000000046")]
    public interface IRibbonExtensibility
    {
        [DispId(1)]
        string GetCustomUI(string RibbonID);
    }

    [ComImport]
    [Guid("000C03A7-0000-0000-C000-000000000046")]
    public interface IRibbonUI
    {
        [DispId(1)]
        void Invalidate();
        [DispId(2)]
        void InvalidateControl(string controlID);
    }
}
