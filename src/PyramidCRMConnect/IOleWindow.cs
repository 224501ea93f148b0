/*
 * Declares the COM IOleWindow interface as IUnknown-based, so its methods are called in vtable
 * order.
 */
using System;
using System.Runtime.InteropServices;

namespace PyramidCRMConnect
{
    /// <summary>
    /// IOleWindow COM interface.
    /// </summary>
    [ComImport]
    [Guid("00000114-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleWindow
    {
        /// <summary>
        /// A failing HRESULT is raised as an exception, because the signature isn't preserved.
        /// </summary>
        IntPtr GetWindow();
        void ContextSensitiveHelp(bool fEnterMode);
    }
}
