// Stand-in for Syncfusion's scroll-axis types (Syncfusion.GridCommon.ScrollAxis; package not
// served here), kept in this assembly because only SfListView hands them out. ScrollAxisBase
// counts the lines of an SfListView (a header line, one line per shown item, a footer line) and
// raises Changed whenever the list rebuilds its lines. The console has no viewport, so every line
// counts as visible.
using System;

namespace Syncfusion.GridCommon.ScrollAxis
{
    public class ScrollAxisBase
    {
        internal ScrollAxisBase()
        {
        }

        public event EventHandler<ScrollChangedEventArgs> Changed;

        public int LineCount { get; private set; }

        public int LastBodyVisibleLineIndex
        {
            get { return LineCount - 1; }
        }

        internal void SetLineCount(int lineCount)
        {
            LineCount = lineCount;
            Changed?.Invoke(this, new ScrollChangedEventArgs());
        }
    }

    public class ScrollChangedEventArgs : EventArgs
    {
        internal ScrollChangedEventArgs()
        {
        }
    }
}
