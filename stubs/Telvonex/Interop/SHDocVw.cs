// Stand-in for the Internet Explorer browser control's COM interop types (SHDocVw, ieframe.dll) that the program's sign-in
// browser uses: the browser's interface (asked for through IServiceProvider) and its event interface (NavigateError). They declare the
// COM interfaces by their identifiers, so on Windows they reach the browser as the interop assembly does.
using System;
using System.Runtime.InteropServices;

namespace SHDocVw
{
    [ComImport]
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WebBrowser
    {
    }

    [ComImport]
    [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL, [In] ref object Frame,
            [In] ref object StatusCode, [In, Out] ref bool Cancel);
    }
}
