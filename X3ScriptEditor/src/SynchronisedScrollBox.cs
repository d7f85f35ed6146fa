using System;
using System.Windows.Forms;

namespace X3_Script_Editor
{
    /// <summary>
    /// A RichTextBox whose view can follow another's. A box that scrolls raises ScrollEvent, and
    /// the boxes beside it (in the same parent) follow. Positions are the first visible line and
    /// column, moved with the box's own caret, since Mono does not pass window messages on.
    /// </summary>
    public class SynchronisedScrollBox : RichTextBox
    {
        public static event VerticalScroll ScrollEvent;

        private bool _horizontalSynchronisation;
        private bool _moving;

        public SynchronisedScrollBox()
        {
            ScrollEvent += new VerticalScroll(scroll);
            VScroll += new EventHandler(scrolled);
        }

        /// <summary>
        /// Whether SynchroniseScrollBars also follows the other box's column.
        /// </summary>
        public bool HorizontalSynchronisation
        {
            get { return _horizontalSynchronisation; }
            set { _horizontalSynchronisation = value; }
        }

        private void scrolled(object sender, EventArgs e)
        {
            if (!_moving && ScrollEvent != null)
                ScrollEvent(this);
        }

        protected void scroll(SynchronisedScrollBox sender)
        {
            if (sender != this && sender.Parent == Parent && !IsDisposed)
                SynchroniseScrollBars(sender);
        }

        public void SynchroniseScrollBars(SynchronisedScrollBox other)
        {
            Win32.Point p = other.GetScrollBarPosition();
            if (!_horizontalSynchronisation)
                p.x = 0;
            SetScrollBarPosition(p);
        }

        public Win32.Point GetScrollBarPosition()
        {
            Win32.Point p;
            int first = GetCharIndexFromPosition(new System.Drawing.Point(1, 1));
            p.y = GetLineFromCharIndex(first);
            p.x = first - GetFirstCharIndexFromLine(p.y);
            return p;
        }

        /// <summary>
        /// Brings line p.y to the top: the caret goes to the end and then back to that line. An
        /// editable box gets its selection back, which Mono keeps in view.
        /// </summary>
        public void SetScrollBarPosition(Win32.Point p)
        {
            Win32.Point now = GetScrollBarPosition();
            if (now.y == p.y && now.x == p.x)
                return;
            int line = Math.Max(0, Math.Min(p.y, GetLineFromCharIndex(TextLength)));
            int start = SelectionStart, length = SelectionLength;
            _moving = true;
            try
            {
                Select(TextLength, 0);
                ScrollToCaret();
                Select(GetFirstCharIndexFromLine(line) + Math.Max(0, p.x), 0);
                ScrollToCaret();
                if (!ReadOnly)
                    Select(start, length);
            }
            finally
            {
                _moving = false;
            }
            if (ScrollEvent != null)
                ScrollEvent(this);
        }
    }
}
