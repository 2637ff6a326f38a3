// Stand-in for Syncfusion's SfListView (package not served here): lays out one child view per
// shown item, built through ItemTemplate (a DataTemplate or DataTemplateSelector; a ViewCell's
// View is used), with each child's BindingContext set to its item. The shown items are those of
// ItemsSource that pass DataSource's filters; the rows are rebuilt when ItemsSource, its
// collection (INotifyCollectionChanged) or the filter changes. HeaderTemplate, FooterTemplate and
// (with a LoadMoreOption) LoadMoreTemplate are shown around the items. A tap on an item runs
// TapCommand with TapCommandParameter, then (unless SelectionMode is None) raises
// SelectionChanging and, if not cancelled, updates SelectedItems/SelectedItem and raises
// SelectionChanged. Written from how the app calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Syncfusion.ListView.XForms.Control;
using Xamarin.Forms;
using ListDataSource = Syncfusion.DataSource.DataSource;

namespace Syncfusion.ListView.XForms
{
    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).DataSource.SetSource((IEnumerable)n));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfListView)b).OnSelectedItemChanged(n));

        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfListView), null);

        public static readonly BindableProperty TapCommandParameterProperty =
            BindableProperty.Create(nameof(TapCommandParameter), typeof(object), typeof(SfListView), null);

        // Root: an optional sticky header above the scroll view; the scroll view holds the body.
        private readonly StackLayout root;
        private readonly StackLayout body;
        private readonly List<KeyValuePair<object, ContentView>> rows = new List<KeyValuePair<object, ContentView>>();
        private DataTemplate itemTemplate;
        private DataTemplate headerTemplate;
        private DataTemplate footerTemplate;
        private DataTemplate loadMoreTemplate;
        private View headerView;
        private View footerView;
        private View loadMoreView;
        private LoadMoreOption loadMoreOption;
        private double itemSize = 40;
        private Thickness itemSpacing;
        private Orientation orientation;
        private GridLayout layoutManager;
        private bool isScrollingEnabled = true;
        private bool isStickyHeader;
        private SelectionMode selectionMode = SelectionMode.Single;
        private Color selectionBackgroundColor = Color.FromRgb(228, 228, 228);
        private bool updatingSelection;

        public SfListView()
        {
            DataSource = new ListDataSource();
            DataSource.DisplayItemsChanged += (sender, e) => RebuildRows();
            SelectedItems = new ObservableCollection<object>();
            SelectedItems.CollectionChanged += OnSelectedItemsChanged;
            VisualContainer = new VisualContainer();
            ScrollView = new ExtendedScrollView { VerticalOptions = LayoutOptions.FillAndExpand };
            body = new StackLayout { Spacing = 0 };
            ScrollView.Content = body;
            root = new StackLayout { Spacing = 0 };
            Content = root;
            RebuildAll();
        }

        // A left swipe on a row (AllowSwipe) raises SwipeStarted; unless cancelled, the row shows
        // RightSwipeTemplate (bound to the item) beside its content. The console has no drag, so
        // ScrollStateChanged is never raised.
        public event EventHandler<SwipeStartedEventArgs> SwipeStarted;

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public bool AllowSwipe { get; set; }

        public DataTemplate RightSwipeTemplate { get; set; }

        private void OnItemSwiped(ContentView row, object item)
        {
            var args = new SwipeStartedEventArgs(item);
            SwipeStarted?.Invoke(this, args);
            if (args.Cancel || RightSwipeTemplate == null || row.Content is StackLayout)
            {
                return;
            }
            View content = row.Content;
            View swipeView = CreateView(RightSwipeTemplate, item);
            row.Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Children = { content, swipeView } };
        }

        public event EventHandler<ItemSelectionChangingEventArgs> SelectionChanging;

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        public object TapCommandParameter
        {
            get { return GetValue(TapCommandParameterProperty); }
            set { SetValue(TapCommandParameterProperty, value); }
        }

        public ListDataSource DataSource { get; }

        public ObservableCollection<object> SelectedItems { get; }

        public DataTemplate ItemTemplate
        {
            get
            {
                return itemTemplate;
            }
            set
            {
                itemTemplate = value;
                RebuildRows();
            }
        }

        public DataTemplate HeaderTemplate
        {
            get
            {
                return headerTemplate;
            }
            set
            {
                headerTemplate = value;
                headerView = null;
                RebuildAll();
            }
        }

        public DataTemplate FooterTemplate
        {
            get
            {
                return footerTemplate;
            }
            set
            {
                footerTemplate = value;
                footerView = null;
                RebuildAll();
            }
        }

        public DataTemplate LoadMoreTemplate
        {
            get
            {
                return loadMoreTemplate;
            }
            set
            {
                loadMoreTemplate = value;
                loadMoreView = null;
                RebuildAll();
            }
        }

        public LoadMoreOption LoadMoreOption
        {
            get
            {
                return loadMoreOption;
            }
            set
            {
                loadMoreOption = value;
                RebuildAll();
            }
        }

        // The height of each item (its width when Orientation is Horizontal).
        public double ItemSize
        {
            get
            {
                return itemSize;
            }
            set
            {
                itemSize = value;
                RebuildRows();
            }
        }

        public Thickness ItemSpacing
        {
            get
            {
                return itemSpacing;
            }
            set
            {
                itemSpacing = value;
                RebuildRows();
            }
        }

        public Orientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                orientation = value;
                RebuildAll();
            }
        }

        public GridLayout LayoutManager
        {
            get
            {
                return layoutManager;
            }
            set
            {
                layoutManager = value;
                RebuildRows();
            }
        }

        public bool IsScrollingEnabled
        {
            get
            {
                return isScrollingEnabled;
            }
            set
            {
                isScrollingEnabled = value;
                UpdateScrollOrientation();
            }
        }

        public bool IsStickyHeader
        {
            get
            {
                return isStickyHeader;
            }
            set
            {
                isStickyHeader = value;
                RebuildAll();
            }
        }

        public SelectionMode SelectionMode
        {
            get
            {
                return selectionMode;
            }
            set
            {
                selectionMode = value;
            }
        }

        public Color SelectionBackgroundColor
        {
            get
            {
                return selectionBackgroundColor;
            }
            set
            {
                selectionBackgroundColor = value;
                UpdateHighlights();
            }
        }

        public TouchGesture SelectionGesture { get; set; }

        public AutoFitMode AutoFitMode { get; set; }

        internal VisualContainer VisualContainer { get; }

        internal ExtendedScrollView ScrollView { get; }

        // Scrolls the row of the given item into view; without that item nothing happens.
        public void ScrollTo(object item, ScrollToPosition position, bool disableAnimation)
        {
            // The position and disableAnimation arguments are ignored here. The stub always moves
            // the found row to the start of the viewport, without animation, even when the row is
            // already in view. In Syncfusion's SfListView, MakeVisible scrolls only as far as
            // needed, and the scroll is animated unless disableAnimation is set.
            ContentView row = rows.FirstOrDefault(pair => Equals(pair.Key, item)).Value;
            if (row == null)
            {
                return;
            }
            Point target = OffsetInBody(row);
            double x = orientation == Orientation.Horizontal ? target.X : ScrollView.ScrollX;
            double y = orientation == Orientation.Horizontal ? ScrollView.ScrollY : target.Y;
            if (x != ScrollView.ScrollX || y != ScrollView.ScrollY)
            {
                ScrollView.SetScrolledPosition(x, y);
            }
        }

        // Lays out header, body and footer again (templates, orientation or options changed).
        private void RebuildAll()
        {
            root.Children.Clear();
            body.Children.Clear();
            UpdateScrollOrientation();

            if (headerTemplate != null && headerView == null)
            {
                headerView = CreateView(headerTemplate, null);
            }
            if (headerView != null)
            {
                (isStickyHeader ? root : body).Children.Add(headerView);
            }
            root.Children.Add(ScrollView);

            body.Children.Add(new StackLayout());
            if (footerTemplate != null && footerView == null)
            {
                footerView = CreateView(footerTemplate, null);
            }
            if (footerView != null)
            {
                body.Children.Add(footerView);
            }
            // In this stub, a LoadMoreOption other than None only places the load-more view at the
            // end of the body, where it stays. Nothing happens on reaching the end of the list,
            // unlike SfListView, whose Auto option runs its LoadMoreCommand when the end is
            // reached.
            if (loadMoreOption != LoadMoreOption.None && loadMoreTemplate != null)
            {
                if (loadMoreView == null)
                {
                    loadMoreView = CreateView(loadMoreTemplate, null);
                }
                body.Children.Add(loadMoreView);
            }
            RebuildRows();
        }

        // Builds one row per shown item in the items layout (the body child after the header).
        private void RebuildRows()
        {
            if (body == null)
            {
                return;
            }
            int itemsIndex = headerView != null && !isStickyHeader ? 1 : 0;
            Layout<View> itemsLayout = CreateItemsLayout();
            rows.Clear();
            IReadOnlyList<object> items = DataSource.DisplayItems;
            int span = SpanCount;
            for (int i = 0; i < items.Count; i++)
            {
                ContentView row = CreateRow(items[i]);
                rows.Add(new KeyValuePair<object, ContentView>(items[i], row));
                if (itemsLayout is Grid grid)
                {
                    grid.Children.Add(row, i % span, i / span);
                }
                else
                {
                    itemsLayout.Children.Add(row);
                }
            }
            body.Children[itemsIndex] = itemsLayout;
            UpdateHighlights();
            VisualContainer.ScrollRows.SetLineCount(items.Count + 2);
        }

        private int SpanCount
        {
            get { return layoutManager != null && layoutManager.SpanCount > 1 ? layoutManager.SpanCount : 1; }
        }

        private Layout<View> CreateItemsLayout()
        {
            if (SpanCount > 1)
            {
                var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
                for (int column = 0; column < SpanCount; column++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }
                return grid;
            }
            var stack = new StackLayout { Spacing = 0 };
            if (orientation == Orientation.Horizontal)
            {
                stack.Orientation = StackOrientation.Horizontal;
            }
            return stack;
        }

        private ContentView CreateRow(object item)
        {
            var row = new ContentView { BindingContext = item, Padding = itemSpacing };
            if (orientation == Orientation.Horizontal)
            {
                row.WidthRequest = itemSize;
            }
            else
            {
                row.HeightRequest = itemSize;
            }
            if (itemTemplate != null)
            {
                row.Content = CreateView(itemTemplate, item);
            }
            else
            {
                row.Content = new Label { Text = item?.ToString(), BindingContext = item };
            }
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => OnItemTapped(item);
            row.GestureRecognizers.Add(tap);
            if (AllowSwipe)
            {
                var swipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
                swipe.Swiped += (sender, e) => OnItemSwiped(row, item);
                row.GestureRecognizers.Add(swipe);
            }
            return row;
        }

        // Makes a view from a template (a selector picks one per item); a ViewCell gives its View.
        // Item views get the item as BindingContext; header, footer and load-more views (item
        // null) inherit the list's BindingContext.
        private View CreateView(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }
            object content = template?.CreateContent();
            View view = content as View;
            if (content is ViewCell cell)
            {
                view = cell.View;
                cell.View = null;
            }
            if (view != null && item != null)
            {
                view.BindingContext = item;
            }
            return view ?? new ContentView();
        }

        private void OnItemTapped(object item)
        {
            if (!IsEnabled)
            {
                return;
            }
            // Here the command always gets TapCommandParameter, which is null when unset. In
            // Syncfusion's SfListView, when no TapCommandParameter is set, the command gets the
            // tap's ItemTappedEventArgs instead.
            ICommand command = TapCommand;
            object parameter = TapCommandParameter;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
            SelectByTap(item);
        }

        private void SelectByTap(object item)
        {
            var added = new List<object>();
            var removed = new List<object>();
            if (selectionMode == SelectionMode.None)
            {
                return;
            }
            if (selectionMode == SelectionMode.Multiple)
            {
                (SelectedItems.Contains(item) ? removed : added).Add(item);
            }
            else
            {
                if (SelectedItems.Count == 1 && Equals(SelectedItems[0], item))
                {
                    return;
                }
                removed.AddRange(SelectedItems);
                added.Add(item);
            }

            // The changing arguments carry only Cancel in this stub, while Syncfusion's
            // ItemSelectionChangingEventArgs also list the added and removed items.
            var changingArgs = new ItemSelectionChangingEventArgs();
            SelectionChanging?.Invoke(this, changingArgs);
            if (changingArgs.Cancel)
            {
                return;
            }

            updatingSelection = true;
            try
            {
                foreach (object old in removed)
                {
                    SelectedItems.Remove(old);
                }
                foreach (object fresh in added)
                {
                    SelectedItems.Add(fresh);
                }
                SetValueFromRenderer(SelectedItemProperty, SelectedItems.LastOrDefault());
            }
            finally
            {
                updatingSelection = false;
            }
            UpdateHighlights();
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(added, removed));
        }

        // SelectedItem set by the app or a binding: it becomes the whole selection.
        private void OnSelectedItemChanged(object item)
        {
            if (updatingSelection)
            {
                return;
            }
            updatingSelection = true;
            try
            {
                SelectedItems.Clear();
                if (item != null)
                {
                    SelectedItems.Add(item);
                }
            }
            finally
            {
                updatingSelection = false;
            }
            UpdateHighlights();
        }

        // SelectedItems changed by the app (e.g. cleared): SelectedItem follows.
        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (updatingSelection)
            {
                return;
            }
            updatingSelection = true;
            try
            {
                SetValueFromRenderer(SelectedItemProperty, SelectedItems.LastOrDefault());
            }
            finally
            {
                updatingSelection = false;
            }
            UpdateHighlights();
        }

        private void UpdateHighlights()
        {
            foreach (KeyValuePair<object, ContentView> pair in rows)
            {
                pair.Value.BackgroundColor = SelectedItems.Contains(pair.Key) ? selectionBackgroundColor : Color.Default;
            }
        }

        private void UpdateScrollOrientation()
        {
            if (!isScrollingEnabled)
            {
                ScrollView.Orientation = ScrollOrientation.Neither;
            }
            else
            {
                ScrollView.Orientation = orientation == Orientation.Horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
            }
        }

        // Where a row sits inside the scrolled body (from the last layout pass).
        private Point OffsetInBody(VisualElement element)
        {
            double x = 0;
            double y = 0;
            for (Element current = element; current != null && current != body; current = current.Parent)
            {
                if (current is VisualElement visual)
                {
                    x += visual.X;
                    y += visual.Y;
                }
            }
            return new Point(x, y);
        }
    }
}
