/*
 * Supplies an event sink for an MSHTML document whose only effect is to suppress the right-click
 * context menu. Every other event in the interface is either ignored or answered with true, so the
 * hosted page keeps its normal clicking, typing, selection, dragging and scrolling behaviour.
 */
using mshtml;

namespace CameraCompanion.SignIn.Private
{
    internal class HtmlEventHandler : HTMLDocumentEvents2
    {
        /// <summary>
        /// Returning false tells MSHTML to cancel the event's default action, so no context menu
        /// opens when the user right-clicks inside the page.
        /// </summary>
        public bool oncontextmenu(IHTMLEventObj e)
        {
            return false;
        }

        /// <summary>
        /// Void handlers have no say over the default action; their empty bodies exist only to
        /// satisfy the interface.
        /// </summary>
        public void onafterupdate(IHTMLEventObj e)
        {
        }

        /// <summary>
        /// Returning true from a bool handler leaves the default action in place, so activation
        /// here behaves as if no sink were attached.
        /// </summary>
        public bool onbeforeactivate(IHTMLEventObj e)
        {
            return true;
        }

        public bool onbeforedeactivate(IHTMLEventObj e)
        {
            return true;
        }

        public void onbeforeeditfocus(IHTMLEventObj e)
        {
        }

        public bool onbeforeupdate(IHTMLEventObj e)
        {
            return true;
        }

        public void oncellchange(IHTMLEventObj e)
        {
        }

        public bool onclick(IHTMLEventObj e)
        {
            return true;
        }

        public bool oncontrolselect(IHTMLEventObj e)
        {
            return true;
        }

        public void ondataavailable(IHTMLEventObj e)
        {
        }

        public void ondatasetchanged(IHTMLEventObj e)
        {
        }

        public void ondatasetcomplete(IHTMLEventObj e)
        {
        }

        public bool ondblclick(IHTMLEventObj e)
        {
            return true;
        }

        public void ondeactivate(IHTMLEventObj e)
        {
        }

        public bool ondragstart(IHTMLEventObj e)
        {
            return true;
        }

        public bool onerrorupdate(IHTMLEventObj e)
        {
            return true;
        }

        public void onfocusin(IHTMLEventObj e)
        {
        }

        public void onfocusout(IHTMLEventObj e)
        {
        }

        /// <summary>
        /// Returning true lets the browser's default help action run when F1 is pressed.
        /// </summary>
        public bool onhelp(IHTMLEventObj e)
        {
            return true;
        }

        public void onkeydown(IHTMLEventObj e)
        {
        }

        public bool onkeypress(IHTMLEventObj e)
        {
            return true;
        }

        public void onkeyup(IHTMLEventObj e)
        {
        }

        public void onmousedown(IHTMLEventObj e)
        {
        }

        public void onmousemove(IHTMLEventObj e)
        {
        }

        public void onmouseout(IHTMLEventObj e)
        {
        }

        public void onmouseover(IHTMLEventObj e)
        {
        }

        public void onmouseup(IHTMLEventObj e)
        {
        }

        public bool onmousewheel(IHTMLEventObj e)
        {
            return true;
        }

        public void onpropertychange(IHTMLEventObj e)
        {
        }

        public void onreadystatechange(IHTMLEventObj e)
        {
        }

        public void onrowenter(IHTMLEventObj e)
        {
        }

        public bool onrowexit(IHTMLEventObj e)
        {
            return true;
        }

        public void onrowsdelete(IHTMLEventObj e)
        {
        }

        public void onrowsinserted(IHTMLEventObj e)
        {
        }

        public void onselectionchange(IHTMLEventObj e)
        {
        }

        /// <summary>
        /// Returning true keeps text in the page selectable.
        /// </summary>
        public bool onselectstart(IHTMLEventObj e)
        {
            return true;
        }

        public bool onstop(IHTMLEventObj e)
        {
            return true;
        }

        /// <summary>
        /// Activation is ignored; onbeforeactivate already allows it by returning true.
        /// </summary>
        public void onactivate(IHTMLEventObj pEvtObj)
        {
        }
    }
}
