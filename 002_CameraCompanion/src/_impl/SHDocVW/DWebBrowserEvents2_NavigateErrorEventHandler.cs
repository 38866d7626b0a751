using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace SHDocVw
{
    // Summary:
    //     Represents the method that handles the NavigateError event of the SHDocVw.DWebBrowserEvents2
    //     interface.
    [System.Runtime.InteropServices.TypeIdentifierAttribute("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler")]
    public delegate void DWebBrowserEvents2_NavigateErrorEventHandler([In][MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In][MarshalAs(UnmanagedType.Struct)] ref object URL, [In][MarshalAs(UnmanagedType.Struct)] ref object Frame, [In][MarshalAs(UnmanagedType.Struct)] ref object StatusCode, [In][Out] ref bool Cancel);
}
