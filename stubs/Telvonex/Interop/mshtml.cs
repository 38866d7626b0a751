// Stand-in for the MSHTML COM interop types (mshtml, mshtml.dll) that the program's sign-in browser uses: the HTML document
// (to reach its connection points) and the event object its document-event handler receives. They declare the COM
// interfaces by their identifiers, so on Windows they reach the document as the interop assembly does.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
    }

    [ComImport]
    [Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLEventObj
    {
    }
}
