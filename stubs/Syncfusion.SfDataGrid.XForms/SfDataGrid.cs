// Stand-in for Syncfusion's SfDataGrid (package not served here): a ContentView that shows a
// header row (each column's HeaderText) and one row per item of ItemsSource, with one cell per
// column (see GridColumn). With AutoGenerateColumns on (the default) and no columns given, it
// makes a text column per public property of the first item. The rows are rebuilt when
// ItemsSource, its collection (INotifyCollectionChanged) or the columns change. It does not group, so the group helpers find no groups.
// Written from how the app calls it.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public class SfDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null,
                propertyChanged: (b, o, n) => ((SfDataGrid)b).OnItemsSourceChanged(o, n));

        private readonly StackLayout rowsLayout;
        private bool autoGenerateColumns = true;

        public SfDataGrid()
        {
            Columns = new ObservableCollection<GridColumn>();
            Columns.CollectionChanged += (sender, e) => Rebuild();
            rowsLayout = new StackLayout { Spacing = 0 };
            Content = new ScrollView { Content = rowsLayout };
            Rebuild();
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ObservableCollection<GridColumn> Columns { get; }

        public DataGridSelectionMode SelectionMode { get; set; }

        public bool AutoGenerateColumns
        {
            get
            {
                return autoGenerateColumns;
            }
            set
            {
                autoGenerateColumns = value;
                Rebuild();
            }
        }

        // Row 0 is the header row, so record i is row i + 1.
        public int ResolveToRowIndex(int recordIndex)
        {
            return recordIndex + 1;
        }

        public int ResolveToRecordIndex(int rowIndex)
        {
            return rowIndex - 1;
        }

        // The stand-in shows no groups, so no row is an expanded group.
        public bool IsGroupExpanded(int rowIndex)
        {
            return false;
        }

        public void CollapseGroupAt(int rowIndex)
        {
        }

        private void OnItemsSourceChanged(object oldSource, object newSource)
        {
            if (oldSource is INotifyCollectionChanged oldNotifier)
            {
                oldNotifier.CollectionChanged -= OnSourceCollectionChanged;
            }
            if (newSource is INotifyCollectionChanged newNotifier)
            {
                newNotifier.CollectionChanged += OnSourceCollectionChanged;
            }
            Rebuild();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            if (rowsLayout == null)
            {
                return;
            }
            List<object> items = (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            List<GridColumn> columns = ShownColumns(items);

            rowsLayout.Children.Clear();
            Grid header = CreateRowGrid(columns.Count);
            for (int i = 0; i < columns.Count; i++)
            {
                header.Children.Add(new Label
                {
                    Text = columns[i].HeaderText ?? columns[i].MappingName,
                    FontAttributes = FontAttributes.Bold
                }, i, 0);
            }
            rowsLayout.Children.Add(header);

            foreach (object item in items)
            {
                Grid row = CreateRowGrid(columns.Count);
                row.BindingContext = item;
                for (int i = 0; i < columns.Count; i++)
                {
                    row.Children.Add(columns[i].CreateCellView(item), i, 0);
                }
                rowsLayout.Children.Add(row);
            }
        }

        private List<GridColumn> ShownColumns(List<object> items)
        {
            var columns = Columns.ToList();
            if (autoGenerateColumns && columns.Count == 0 && items.Count > 0 && items[0] != null)
            {
                foreach (PropertyInfo property in items[0].GetType().GetRuntimeProperties())
                {
                    if (property.GetMethod != null && property.GetMethod.IsPublic && !property.GetMethod.IsStatic && property.GetIndexParameters().Length == 0)
                    {
                        columns.Add(new GridTextColumn { HeaderText = property.Name, MappingName = property.Name });
                    }
                }
            }
            return columns;
        }

        private static Grid CreateRowGrid(int columnCount)
        {
            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            for (int i = 0; i < columnCount; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }
            return grid;
        }
    }
}
