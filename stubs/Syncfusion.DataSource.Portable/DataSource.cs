// Stand-in for Syncfusion's DataSource (package Syncfusion.DataSource.Portable is not served
// here): the filtered view of a list's items that SfListView shows. An item is shown when Filter
// (if set) and every predicate in FilterPredicates accept it; the view is recomputed by
// RefreshFilter and whenever the source collection changes, and such a change is passed on as
// SourceCollectionChanged after the view is up to date. Written from how the app calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        private IEnumerable source;
        private List<object> displayItems = new List<object>();

        public Predicate<object> Filter { get; set; }

        public IList<Predicate<object>> FilterPredicates { get; } = new List<Predicate<object>>();

        public event NotifyCollectionChangedEventHandler SourceCollectionChanged;

        // Raised after the shown items were recomputed (SfListView rebuilds its rows then).
        internal event EventHandler DisplayItemsChanged;

        // The items that pass the filters, in source order.
        internal IReadOnlyList<object> DisplayItems
        {
            get { return displayItems; }
        }

        public void RefreshFilter()
        {
            Recompute();
        }

        // Gives the data source the collection to show (SfListView.ItemsSource).
        internal void SetSource(IEnumerable newSource)
        {
            if (source is INotifyCollectionChanged oldNotifier)
            {
                oldNotifier.CollectionChanged -= OnSourceCollectionChanged;
            }
            source = newSource;
            if (source is INotifyCollectionChanged newNotifier)
            {
                newNotifier.CollectionChanged += OnSourceCollectionChanged;
            }
            Recompute();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Recompute();
            SourceCollectionChanged?.Invoke(this, e);
        }

        private void Recompute()
        {
            var items = new List<object>();
            if (source != null)
            {
                foreach (object item in source)
                {
                    if (Accepts(item))
                    {
                        items.Add(item);
                    }
                }
            }
            displayItems = items;
            DisplayItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool Accepts(object item)
        {
            if (Filter != null && !Filter(item))
            {
                return false;
            }
            return FilterPredicates.All(predicate => predicate == null || predicate(item));
        }
    }
}
