/*
 * Declares the MSHTML document event sink as a COM dispatch interface, so managed code can receive
 * HTML document events such as mouse, key, focus, data-binding and selection notifications. Each
 * member takes one IHTMLEventObj from which the handler reads the event details. Every member is
 * declared to return either bool or void. Calls arrive through IDispatch::Invoke keyed by DispId,
 * so the names and the declared order of members play no part in which method runs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// The Guid identifies this interface to COM, and TypeIdentifier lets the runtime treat this
    /// local definition as equivalent to any other definition with the same Guid. Changing the Guid
    /// would break that matching and stop events from reaching the handler.
    /// </summary>
    [ComImport]
    [Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface HTMLDocumentEvents2
    {
        /// <summary>
        /// The DispId, not the member name, decides which method an incoming Invoke reaches. Each
        /// value must stay exactly as the event source fires it, or that handler silently stops
        /// being called.
        /// </summary>
        [DispId(-2147418102)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool onhelp([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// PreserveSig keeps the declared return type instead of turning it into an HRESULT, so the
        /// bool a handler returns goes back to the event source as the call's result.
        /// </summary>
        [DispId(-600)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool onclick([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-601)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool ondblclick([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// Methods that return void hand nothing back to the source. Only the bool-returning
        /// members give the source a result.
        /// </summary>
        [DispId(-602)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onkeydown([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-604)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onkeyup([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// onkeypress has -603 yet comes after onkeyup with -604. This shows that the order in the
        /// source is irrelevant to dispatch; only each name and DispId pair matters.
        /// </summary>
        [DispId(-603)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool onkeypress([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-605)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onmousedown([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-606)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onmousemove([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// Here the MethodImpl and DispId attributes appear in the reverse order. Attribute order
        /// has no effect on their meaning.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-607)]
        void onmouseup([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// These ids come from a different numeric range than the click and key ids. Both ranges
        /// are copied as they stand from the event source's definition.
        /// </summary>
        [DispId(-2147418103)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onmouseout([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-2147418104)]
        void onmouseover([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-609)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onreadystatechange([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// The update, row, dataset and cell members below form the data-binding events. Among
        /// them, the before-update, row-exit and error-update members return bool, and the rest
        /// return void.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-2147418108)]
        bool onbeforeupdate([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-2147418107)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onafterupdate([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-2147418106)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool onrowexit([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-2147418105)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onrowenter([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-2147418101)]
        bool ondragstart([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-2147418100)]
        bool onselectstart([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-2147418099)]
        bool onerrorupdate([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// Positive DispIds start here and sit beside negative ones in the same interface. No
        /// ordering or sign rule applies to the values.
        /// </summary>
        [DispId(1023)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool oncontextmenu([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(1026)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool onstop([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-2147418080)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onrowsdelete([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-2147418079)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onrowsinserted([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-2147418078)]
        void oncellchange([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-2147418093)]
        void onpropertychange([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(-2147418098)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ondatasetchanged([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-2147418097)]
        void ondataavailable([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// The DispId and MethodImpl attributes share one line here. This is formatting only, with
        /// no change in meaning.
        /// </summary>
        [DispId(-2147418096)]        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ondatasetcomplete([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1027)]
        void onbeforeeditfocus([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1037)]
        void onselectionchange([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1036)]
        bool oncontrolselect([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1033)]
        bool onmousewheel([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// Focus-in and focus-out, like activate and deactivate, return void. Only the
        /// before-activate and before-deactivate members return bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1048)]
        void onfocusin([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(1049)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onfocusout([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [DispId(1044)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onactivate([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1045)]
        void ondeactivate([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1047)]
        bool onbeforeactivate([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);

        /// <summary>
        /// onbeforedeactivate is the last member and returns bool, matching onbeforeactivate above.
        /// Adding a member needs its own correct DispId, because its position in the list gives it
        /// none.
        /// </summary>
        [DispId(1034)]        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool onbeforedeactivate([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
    }
}
