// Stand-in for the event argument types of Syncfusion's SfListView (package not served here),
// with the members the app reads or sets.
using System;
using System.Collections.Generic;

namespace Syncfusion.ListView.XForms
{
    // SelectionChanged: the items that a tap added to and removed from the selection.
    public class ItemSelectionChangedEventArgs : EventArgs
    {
        internal ItemSelectionChangedEventArgs(IList<object> addedItems, IList<object> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList<object> AddedItems { get; }

        public IList<object> RemovedItems { get; }
    }

    // SelectionChanging: setting Cancel keeps the selection as it was.
    public class ItemSelectionChangingEventArgs : EventArgs
    {
        internal ItemSelectionChangingEventArgs()
        {
        }

        public bool Cancel { get; set; }
    }

    // SwipeStarted: the swiped item; setting Cancel keeps the swipe template hidden.
    public class SwipeStartedEventArgs : EventArgs
    {
        internal SwipeStartedEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        public object ItemData { get; }

        public bool Cancel { get; set; }
    }

    // The arguments of a change of scrolling state (the console has no drag, so none is raised).
    public class ScrollStateChangedEventArgs : EventArgs
    {
        internal ScrollStateChangedEventArgs(ScrollState scrollState)
        {
            ScrollState = scrollState;
        }

        public ScrollState ScrollState { get; }
    }

    // The arguments of a group collapsing; the app's handler reads the group's index.
    public class RowCustomCollapsingEventArgs : EventArgs
    {
        internal RowCustomCollapsingEventArgs(int groupIndex)
        {
            GroupIndex = groupIndex;
        }

        public int GroupIndex { get; }
    }
}
