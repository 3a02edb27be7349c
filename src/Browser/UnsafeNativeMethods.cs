/*
 * Declares the COM interface through which the page engine asks its host to show a message box or
 * help, with the two structs those calls pass. The browser site implements it, so the engine hands
 * message boxes to the host instead of drawing its own.
 */
using System;
using System.Runtime.InteropServices;

namespace Tellaria.Browser
{
    /// <summary>
    /// The COM interface through which the page engine asks its host to show a message box, and
    /// the structs it passes.
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// An IUnknown interface is called through its vtable, so these methods must keep this
        /// order.
        /// </summary>
        [ComImport, Guid("C4D244B0-D43E-11CF-893B-00AA00BDCE1A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDocHostShowUI
        {
            /// <summary>
            /// PreserveSig returns the HRESULT as an int instead of throwing. Returning 0 tells the
            /// engine the host handled the message.
            /// </summary>
            [PreserveSig]
            int ShowMessage(
                ref _RemotableHandle hwnd,
                [MarshalAs(UnmanagedType.LPWStr)] string lpstrText,
                [MarshalAs(UnmanagedType.LPWStr)] string lpstrCaption,
                uint dwType,
                [MarshalAs(UnmanagedType.LPWStr)] string lpstrHelpFile,
                uint dwHelpContext,
                out int plResult);

            [PreserveSig]
            void ShowHelp(
                ref _RemotableHandle hwnd,
                [MarshalAs(UnmanagedType.LPWStr)] string pszHelpFile,
                uint uCommand,
                uint dwData,
                tagPOINT ptMouse,
                [MarshalAs(UnmanagedType.IDispatch)] object pDispatchObjectHit);
        }

        /// <summary>
        /// A sequential layout with Pack 4 keeps the fields where the native struct has them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct _RemotableHandle
        {
            public int fContext;
            public int u;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct tagPOINT
        {
            public int x;
            public int y;
        }
    }
}
