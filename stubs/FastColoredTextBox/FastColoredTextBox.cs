// Stand-in for the third-party FastColoredTextBox control: written from this program's callers (Form1 and its
// designer), with only the types and members they use. It paints its own lines of text with a caret, mouse
// selection and per-character styles; styles may be set or cleared from any thread.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    /// <summary>
    /// Has no members and can be created directly, unlike the library, whose Style is abstract and
    /// draws its own text through Draw.
    /// </summary>
    public class Style
    {
    }

    /// <summary>
    /// Draws the characters it is set on with ForeBrush, over BackgroundBrush when that is not null.
    /// </summary>
    public class TextStyle : Style
    {
        public Brush ForeBrush;
        public Brush BackgroundBrush;
        public FontStyle FontStyle;

        public TextStyle(Brush foreBrush, Brush backgroundBrush, FontStyle fontStyle)
        {
            ForeBrush = foreBrush;
            BackgroundBrush = backgroundBrush;
            FontStyle = fontStyle;
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Range changedRange)
        {
            ChangedRange = changedRange;
        }

        public Range ChangedRange { get; private set; }
    }

    /// <summary>
    /// A stretch of text from a start place (line, char) to an end place; for the selection the start is
    /// the anchor and the end is the caret, so the end may come before the start.
    /// </summary>
    public class Range
    {
        internal readonly FastColoredTextBox tb;
        internal int StartLine, StartChar, EndLine, EndChar;

        internal Range(FastColoredTextBox tb, int startLine, int startChar, int endLine, int endChar)
        {
            this.tb = tb;
            StartLine = startLine; StartChar = startChar; EndLine = endLine; EndChar = endChar;
        }

        public Range Clone()
        {
            return (Range)MemberwiseClone();
        }

        internal bool IsEmpty { get { return StartLine == EndLine && StartChar == EndChar; } }

        /// <summary>
        /// Start and end in text order.
        /// </summary>
        internal void Ordered(out int line1, out int char1, out int line2, out int char2)
        {
            bool reversed = EndLine < StartLine || (EndLine == StartLine && EndChar < StartChar);
            line1 = reversed ? EndLine : StartLine; char1 = reversed ? EndChar : StartChar;
            line2 = reversed ? StartLine : EndLine; char2 = reversed ? StartChar : EndChar;
        }

        /// <summary>
        /// Removes the given styles from the characters of the range.
        /// </summary>
        public void ClearStyle(params Style[] styles)
        {
            tb.ForEachLine(this, delegate(FastColoredTextBox.Line line, int from, int to)
            {
                for (int i = from; i < to; i++)
                    if (Array.IndexOf(styles, line.Styles[i]) >= 0)
                        line.Styles[i] = null;
            });
        }

        /// <summary>
        /// Sets the style on each match of the pattern, line by line; the pattern is matched against the
        /// whole line and the match is cut to the range.
        /// </summary>
        public void SetStyle(Style style, string regexPattern, RegexOptions options)
        {
            Regex regex = new Regex(regexPattern, options);
            tb.ForEachLine(this, delegate(FastColoredTextBox.Line line, int from, int to)
            {
                foreach (Match match in regex.Matches(line.Text.ToString()))
                    for (int i = Math.Max(from, match.Index); i < Math.Min(to, match.Index + match.Length); i++)
                        line.Styles[i] = style;
            });
        }
    }

    public class FastColoredTextBox : UserControl, ISupportInitialize
    {
        internal class Line
        {
            public StringBuilder Text = new StringBuilder();
            /// <summary>
            /// Holds one style slot per character, so setting a style replaces the one already
            /// there. The library keeps a set of style flags for each character, so several styles
            /// can cover the same text at once.
            /// </summary>
            public List<Style> Styles = new List<Style>();
        }

        internal delegate void LineAction(Line line, int from, int to);

        private const int TabLength = 4;
        private readonly List<Line> lines = new List<Line>();
        private Range selection;
        private int changedFrom = -1;
        private readonly Timer delayedTimer = new Timer();

        /// <summary>
        /// Of the properties from here to Zoom, AllowMacroRecording, AutoCompleteBrackets,
        /// AutoCompleteBracketsList, AutoIndent, AutoIndentExistingLines, DisabledColor,
        /// IsReplaceMode, LineNumberColor and Zoom are only stored and change nothing here. In the
        /// library they take effect: for example, AutoIndent indents new lines, IsReplaceMode
        /// overwrites characters and Zoom scales the text.
        /// </summary>
        public bool AllowMacroRecording { get; set; }
        public bool AutoCompleteBrackets { get; set; }
        public char[] AutoCompleteBracketsList { get; set; }
        public bool AutoIndent { get; set; }
        public bool AutoIndentExistingLines { get; set; }
        public Brush BackBrush { get; set; }
        public Color CaretColor { get; set; }
        public int CharHeight { get; set; }
        public int CharWidth { get; set; }
        public int DelayedTextChangedInterval { get; set; }
        public Color DisabledColor { get; set; }
        public bool IsReplaceMode { get; set; }
        public Color LineNumberColor { get; set; }
        /// <summary>
        /// When false, typed characters are only passed to KeyPressed and never inserted.
        /// </summary>
        public bool LocalEcho { get; set; }
        public Padding Paddings { get; set; }
        public Color SelectionColor { get; set; }
        public int Zoom { get; set; }

        public new event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> TextChangedDelayed;
        /// <summary>
        /// Raised for a typed character before it is inserted; setting Handled keeps it out of the text.
        /// </summary>
        public event KeyPressEventHandler KeyPressed;

        public FastColoredTextBox()
        {
            lines.Add(new Line());
            selection = new Range(this, 0, 0, 0, 0);
            LocalEcho = true;
            CaretColor = Color.Black;
            SelectionColor = Color.FromArgb(60, Color.Blue);
            CharWidth = 7;
            CharHeight = 15;
            DelayedTextChangedInterval = 100;
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            delayedTimer.Tick += delegate
            {
                delayedTimer.Stop();
                if (TextChangedDelayed != null)
                    TextChangedDelayed(this, new TextChangedEventArgs(WholeLines(changedFrom, lines.Count - 1)));
                changedFrom = -1;
            };
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            UpdateScrollSize();
        }

        /// <summary>
        /// The selection; setting it copies the given range.
        /// </summary>
        public Range Selection
        {
            get { return selection; }
            set
            {
                lock (lines)
                {
                    selection.StartLine = value.StartLine; selection.StartChar = value.StartChar;
                    selection.EndLine = value.EndLine; selection.EndChar = value.EndChar;
                    Clamp(selection);
                }
                Invalidate();
            }
        }

        public string SelectedText
        {
            get
            {
                lock (lines)
                {
                    int l1, c1, l2, c2;
                    selection.Ordered(out l1, out c1, out l2, out c2);
                    StringBuilder text = new StringBuilder();
                    for (int i = l1; i <= l2; i++)
                    {
                        StringBuilder line = lines[i].Text;
                        int from = i == l1 ? c1 : 0;
                        int to = i == l2 ? c2 : line.Length;
                        text.Append(line.ToString(from, to - from));
                        if (i < l2)
                            text.Append(Environment.NewLine);
                    }
                    return text.ToString();
                }
            }
        }

        public override string Text
        {
            get
            {
                lock (lines)
                    return string.Join("\n", lines.ConvertAll(line => line.Text.ToString()).ToArray());
            }
        }

        /// <summary>
        /// Replaces the selection with the text and leaves the caret after it; '\n' breaks lines, '\r' and
        /// other control characters are dropped and tabs become spaces.
        /// </summary>
        public void InsertText(string text, bool jumpToCaret)
        {
            int firstLine;
            lock (lines)
            {
                int l1, c1, l2, c2;
                selection.Ordered(out l1, out c1, out l2, out c2);
                Line first = lines[l1];
                Line last = lines[l2];
                string tail = last.Text.ToString(c2, last.Text.Length - c2);
                List<Style> tailStyles = last.Styles.GetRange(c2, last.Styles.Count - c2);
                first.Text.Length = c1;
                first.Styles.RemoveRange(c1, first.Styles.Count - c1);
                lines.RemoveRange(l1 + 1, l2 - l1);

                Line line = first;
                int lineIndex = l1;
                foreach (char c in text)
                {
                    if (c == '\n')
                    {
                        line = new Line();
                        lines.Insert(++lineIndex, line);
                    }
                    else if (c == '\t')
                    {
                        do Append(line, ' '); while (line.Text.Length % TabLength != 0);
                    }
                    else if (c >= ' ')
                        Append(line, c);
                }
                SetCaret(lineIndex, line.Text.Length);
                line.Text.Append(tail);
                line.Styles.AddRange(tailStyles);
                firstLine = l1;
                changedFrom = changedFrom < 0 ? l1 : Math.Min(changedFrom, l1);
            }

            UpdateScrollSize();
            if (jumpToCaret)
                DoCaretVisible();
            Invalidate();

            if (TextChanged != null)
                TextChanged(this, new TextChangedEventArgs(WholeLines(firstLine, selection.EndLine)));
            if (DelayedTextChangedInterval > 0)
            {
                delayedTimer.Stop();
                delayedTimer.Interval = DelayedTextChangedInterval;
                delayedTimer.Start();
            }
        }

        private void SetCaret(int line, int ch)
        {
            selection.StartLine = selection.EndLine = line;
            selection.StartChar = selection.EndChar = ch;
        }

        private static void Append(Line line, char c)
        {
            line.Text.Append(c);
            line.Styles.Add(null);
        }

        /// <summary>
        /// Moves the caret to the end of the text and scrolls to it.
        /// </summary>
        public void GoEnd()
        {
            lock (lines)
            {
                SetCaret(lines.Count - 1, lines[lines.Count - 1].Text.Length);
            }
            DoCaretVisible();
            Invalidate();
        }

        private Range WholeLines(int fromLine, int toLine)
        {
            lock (lines)
                return new Range(this, fromLine, 0, toLine, lines[toLine].Text.Length);
        }

        /// <summary>
        /// Runs the action on each line of the range with the columns the range covers, under the text lock,
        /// then repaints on the control's thread.
        /// </summary>
        internal void ForEachLine(Range range, LineAction action)
        {
            lock (lines)
            {
                int l1, c1, l2, c2;
                range.Ordered(out l1, out c1, out l2, out c2);
                for (int i = l1; i <= l2 && i < lines.Count; i++)
                {
                    int length = lines[i].Text.Length;
                    action(lines[i], i == l1 ? Math.Min(c1, length) : 0, i == l2 ? Math.Min(c2, length) : length);
                }
            }
            try
            {
                if (IsHandleCreated)
                    BeginInvoke(new MethodInvoker(Invalidate));
            }
            catch (InvalidOperationException)
            {
                // The control was closed meanwhile.
            }
        }

        private void Clamp(Range range)
        {
            range.StartLine = Math.Max(0, Math.Min(range.StartLine, lines.Count - 1));
            range.EndLine = Math.Max(0, Math.Min(range.EndLine, lines.Count - 1));
            range.StartChar = Math.Max(0, Math.Min(range.StartChar, lines[range.StartLine].Text.Length));
            range.EndChar = Math.Max(0, Math.Min(range.EndChar, lines[range.EndLine].Text.Length));
        }

        #region Layout and painting

        private int LeftIndent { get { return Paddings.Left + 3; } }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Takes the cell size from the font, so that runs of text line up with the caret and selection.
            using (Graphics g = CreateGraphics())
            {
                SizeF size = g.MeasureString(new string('M', 100), Font, PointF.Empty, StringFormat.GenericTypographic);
                CharWidth = (int)Math.Round(size.Width / 100);
                CharHeight = (int)Math.Ceiling(Font.GetHeight(g)) + 1;
            }
            UpdateScrollSize();
        }

        private void UpdateScrollSize()
        {
            int width = 0, count;
            lock (lines)
            {
                foreach (Line line in lines)
                    width = Math.Max(width, line.Text.Length);
                count = lines.Count;
            }
            AutoScrollMinSize = new Size(LeftIndent + (width + 1) * CharWidth + Paddings.Right,
                Paddings.Top + count * CharHeight + Paddings.Bottom);
        }

        private Point PlaceToPoint(int line, int ch)
        {
            return new Point(LeftIndent + ch * CharWidth + AutoScrollPosition.X, Paddings.Top + line * CharHeight + AutoScrollPosition.Y);
        }

        /// <summary>
        /// Scrolls the least needed to show the caret's cell.
        /// </summary>
        private void DoCaretVisible()
        {
            Point caret = PlaceToPoint(selection.EndLine, selection.EndChar);
            int x = -AutoScrollPosition.X, y = -AutoScrollPosition.Y;
            if (caret.X < LeftIndent)
                x += caret.X - LeftIndent;
            else if (caret.X + CharWidth > ClientSize.Width)
                x += caret.X + CharWidth - ClientSize.Width;
            if (caret.Y < 0)
                y += caret.Y;
            else if (caret.Y + CharHeight + Paddings.Bottom > ClientSize.Height)
                y += caret.Y + CharHeight + Paddings.Bottom - ClientSize.Height;
            AutoScrollPosition = new Point(Math.Max(0, x), Math.Max(0, y));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (BackBrush != null)
                g.FillRectangle(BackBrush, ClientRectangle);
            lock (lines)
            {
                int l1, c1, l2, c2;
                selection.Ordered(out l1, out c1, out l2, out c2);
                int first = Math.Max(0, (-AutoScrollPosition.Y - Paddings.Top) / CharHeight);
                using (Brush foreBrush = new SolidBrush(ForeColor))
                using (Brush selectionBrush = new SolidBrush(SelectionColor))
                {
                    for (int i = first; i < lines.Count; i++)
                    {
                        Point p = PlaceToPoint(i, 0);
                        if (p.Y > ClientSize.Height)
                            break;
                        Line line = lines[i];
                        for (int start = 0, end; start < line.Text.Length; start = end)
                        {
                            Style style = line.Styles[start];
                            for (end = start + 1; end < line.Text.Length && line.Styles[end] == style; end++) ;
                            TextStyle textStyle = style as TextStyle;
                            Rectangle cells = new Rectangle(p.X + start * CharWidth, p.Y, (end - start) * CharWidth, CharHeight);
                            if (textStyle != null && textStyle.BackgroundBrush != null)
                                g.FillRectangle(textStyle.BackgroundBrush, cells);
                            g.DrawString(line.Text.ToString(start, end - start), Font, textStyle != null ? textStyle.ForeBrush : foreBrush,
                                cells.X, cells.Y, StringFormat.GenericTypographic);
                        }
                        if (i >= l1 && i <= l2 && !selection.IsEmpty)
                        {
                            int from = i == l1 ? c1 : 0;
                            int to = i == l2 ? c2 : line.Text.Length + 1;
                            g.FillRectangle(selectionBrush, p.X + from * CharWidth, p.Y, (to - from) * CharWidth, CharHeight);
                        }
                    }
                }
                if (Focused)
                {
                    Point caret = PlaceToPoint(selection.EndLine, selection.EndChar);
                    using (Pen pen = new Pen(CaretColor, 2))
                        g.DrawLine(pen, caret.X, caret.Y, caret.X, caret.Y + CharHeight - 1);
                }
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        #endregion

        #region Mouse and keys

        private void PointToPlace(Point point, out int line, out int ch)
        {
            line = Math.Max(0, Math.Min(lines.Count - 1, (point.Y - AutoScrollPosition.Y - Paddings.Top) / CharHeight));
            ch = (point.X - AutoScrollPosition.X - LeftIndent + CharWidth / 2) / CharWidth;
            ch = Math.Max(0, Math.Min(lines[line].Text.Length, ch));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Button != MouseButtons.Left)
                return;
            lock (lines)
            {
                PointToPlace(e.Location, out selection.EndLine, out selection.EndChar);
                if ((ModifierKeys & Keys.Shift) == 0)
                {
                    selection.StartLine = selection.EndLine;
                    selection.StartChar = selection.EndChar;
                }
            }
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button != MouseButtons.Left)
                return;
            lock (lines)
                PointToPlace(e.Location, out selection.EndLine, out selection.EndChar);
            DoCaretVisible();
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
                case Keys.Tab: case Keys.Enter: case Keys.Escape:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// KeyDown handlers go first; keys they leave unhandled move the caret, with Shift extending the
        /// selection.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            lock (lines)
            {
                int line = selection.EndLine, ch = selection.EndChar;
                int page = Math.Max(1, ClientSize.Height / CharHeight - 1);
                switch (e.KeyCode)
                {
                    case Keys.Left: if (ch > 0) ch--; else if (line > 0) ch = lines[--line].Text.Length; break;
                    case Keys.Right: if (ch < lines[line].Text.Length) ch++; else if (line < lines.Count - 1) { line++; ch = 0; } break;
                    case Keys.Up: line--; break;
                    case Keys.Down: line++; break;
                    case Keys.PageUp: line -= page; break;
                    case Keys.PageDown: line += page; break;
                    case Keys.Home: if (e.Control) line = 0; ch = 0; break;
                    case Keys.End: if (e.Control) line = lines.Count - 1; ch = int.MaxValue; break;
                    default: return;
                }
                selection.EndLine = line;
                selection.EndChar = ch;
                if (!e.Shift)
                {
                    selection.StartLine = line;
                    selection.StartChar = ch;
                }
                Clamp(selection);
            }
            e.Handled = true;
            DoCaretVisible();
            Invalidate();
        }

        /// <summary>
        /// Typed characters go to KeyPressed first. Ctrl+C, Ctrl+X, Ctrl+V and Ctrl+Q are taken as
        /// commands, not text, so they are not passed on.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // These four characters are only dropped here, with no clipboard use, whereas the
            // library copies, cuts and pastes on Ctrl+C, Ctrl+X and Ctrl+V.
            if (e.Handled || e.KeyChar == 3 || e.KeyChar == 24 || e.KeyChar == 22 || e.KeyChar == 17)
                return;
            // Here KeyPressed comes before the character is inserted and can stop it. The library
            // raises KeyPressed after the key has been processed and uses KeyPressing as the event
            // that comes first.
            if (KeyPressed != null)
                KeyPressed(this, e);
            if (!e.Handled && LocalEcho)
                InsertText(e.KeyChar == '\r' ? "\n" : e.KeyChar.ToString(), true);
            e.Handled = true;
        }

        #endregion
    }
}
