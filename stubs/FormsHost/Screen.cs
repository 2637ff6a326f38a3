// Stands in for the Android platform head (no Android here): what the renderers would draw,
// as text. It walks the shown page's visible elements (realizing list items from their
// templates), names them by x:Name, and prints one indented line per element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// One visible element of the screen, with where it sits.
    /// </summary>
    internal sealed class Node
    {
        public Element Element;
        public Node Parent;
        public int Depth;
        public string Name;
        // Set on the node of a list item: the list (and its node), the item and where it is.
        public Element List;
        public Node Owner;
        public object Item;
        public int Group = -1;
        public int Index = -1;
        public string ItemText;
    }

    internal static class Screen
    {
        private const int MaxItemsPrinted = 100;
        private static readonly string[] TextProperties = { "Text", "Title", "Placeholder", "Detail", "IsToggled", "IsChecked", "Value", "Date", "Time" };
        private static readonly FieldInfo nameScopeValues = typeof(NameScope).GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// The visible elements under <paramref name="root"/>, in drawing order.
        /// </summary>
        public static List<Node> Walk(Element root)
        {
            var nodes = new List<Node>();
            var names = new Dictionary<object, string>();
            Visit(root, null, 0, names, nodes);
            MarkRows(nodes);
            return nodes;
        }

        public static string Print(IEnumerable<Node> nodes)
        {
            var text = new StringBuilder();
            var printedPerList = new Dictionary<Node, int>();
            // The layouts between a list from outside Xamarin.Forms and its rows are not shown.
            var between = new HashSet<Node>();
            foreach (Node row in nodes.Where(n => n.Element != null && n.Owner != null))
            {
                for (Node parent = row.Parent; parent != null && parent != row.Owner; parent = parent.Parent)
                {
                    between.Add(parent);
                }
            }

            foreach (Node node in nodes)
            {
                if (InsideItem(node) || RepeatsParent(node) || between.Contains(node))
                {
                    continue;
                }

                if (node.Owner != null)
                {
                    // A list item, on one line: its index and what its template shows.
                    printedPerList.TryGetValue(node.Owner, out int count);
                    printedPerList[node.Owner] = count + 1;
                    // The Android ListView renderer realizes rows only as they scroll into view.
                    // Here every item is realized from its template and each one is kept in the
                    // node list. Printing stops after 100 items of one list, and the 101st item
                    // prints as "..." in its place.
                    if (count <= MaxItemsPrinted)
                    {
                        text.Append(' ', (node.Owner.Depth + 1) * 2)
                            .AppendLine(count == MaxItemsPrinted ? "..." : "[" + node.Index + "] " + Quote(node.ItemText));
                    }

                    continue;
                }

                text.Append(' ', node.Depth * 2).AppendLine(Describe(node));
            }

            return text.ToString();
        }

        /// <summary>
        /// Type, #name and the shown values of one element.
        /// </summary>
        public static string Describe(Node node)
        {
            Element element = node.Element;
            var line = new StringBuilder(TypeName(element.GetType()));
            if (!string.IsNullOrEmpty(node.Name))
            {
                line.Append(" #").Append(node.Name);
            }

            foreach (string property in TextProperties)
            {
                object value = Read(element, property);
                if (value == null && property == "Text" && element is InputView)
                {
                    value = string.Empty;
                }

                if (value == null || (property == "Value" && !(value is IConvertible)))
                {
                    continue;
                }

                if (property == "Text")
                {
                    line.Append(' ').Append(Quote(TextOf(element)));
                }
                else if (value is string || value is DateTime || value is TimeSpan)
                {
                    line.Append(' ').Append(property.ToLowerInvariant()).Append('=').Append(Quote(Convert.ToString(value)));
                }
                else
                {
                    line.Append(' ').Append(property.ToLowerInvariant()).Append('=').Append(Convert.ToString(value));
                }
            }

            string source = SourceOf(element);
            if (source != null)
            {
                line.Append(" src=").Append(source);
            }

            if (element is Picker picker && picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count)
            {
                line.Append(" selected=").Append(Quote(picker.Items[picker.SelectedIndex]));
            }

            if (element is VisualElement visual && !visual.IsEnabled)
            {
                line.Append(" (disabled)");
            }

            return line.ToString();
        }

        /// <summary>
        /// The text an element shows: Text (or its formatted spans), else null.
        /// </summary>
        public static string TextOf(Element element)
        {
            if (element is Label label && label.FormattedText != null)
            {
                return label.FormattedText.ToString();
            }

            if (element is ToolbarItem toolbarItem && string.IsNullOrEmpty(toolbarItem.Text))
            {
                return toolbarItem.Name;
            }

            return Read(element, "Text") as string;
        }

        /// <summary>
        /// How an element shows inside a one-line list item: its text, an image's file, or a
        /// switch's state.
        /// </summary>
        private static string ShortOf(Element element)
        {
            string text = TextOf(element);
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }

            switch (element)
            {
                case Switch toggle:
                    return toggle.IsToggled ? "(on)" : "(off)";
                default:
                    string source = SourceOf(element);
                    return source == null ? null : "<" + source + ">";
            }
        }

        public static string SourceOf(Element element)
        {
            object source = Read(element, "Source") ?? Read(element, "IconImageSource");
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return "font:" + font.Glyph;
                default:
                    return null;
            }
        }

        public static object Read(object target, string property)
        {
            PropertyInfo info = FindProperty(target.GetType(), property);
            if (info == null || info.GetIndexParameters().Length > 0)
            {
                return null;
            }

            try
            {
                return info.GetValue(target);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        public static PropertyInfo FindProperty(Type type, string property)
        {
            // The most derived one when a property is hidden with 'new'.
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo info = t.GetProperty(property, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info;
                }
            }

            return null;
        }

        public static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n") + "\"";
        }

        /// <summary>
        /// The items a list shows: ItemsSource flattened (groups first when grouped).
        /// </summary>
        public static IList<object> ItemsOf(Element list)
        {
            if (list is Picker picker)
            {
                return picker.Items.Cast<object>().ToList();
            }

            if (!(Read(list, "ItemsSource") is IEnumerable source))
            {
                return new List<object>();
            }

            return source.Cast<object>().ToList();
        }

        /// <summary>
        /// The ListView cell for an item, realized through the list's own templated items.
        /// </summary>
        public static Cell CellOf(ListView list, int group, int index)
        {
            ITemplatedItemsList<Cell> items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (group >= 0)
            {
                items = items.GetGroup(group);
            }

            return index < items.Count ? items[index] : null;
        }

        /// <summary>
        /// A label that only shows its control's Text again (e.g. inside a stand-in SfButton).
        /// </summary>
        private static bool RepeatsParent(Node node)
        {
            if (!(node.Element is Label label) || string.IsNullOrEmpty(label.Text))
            {
                return false;
            }

            for (Node parent = node.Parent; parent?.Element != null && !(parent.Element is Page); parent = parent.Parent)
            {
                if (FindProperty(parent.Element.GetType(), "Text") != null)
                {
                    return TextOf(parent.Element) == label.Text;
                }
            }

            return false;
        }

        private static bool InsideItem(Node node)
        {
            for (Node parent = node.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.Owner != null)
                {
                    return true;
                }
            }

            return false;
        }

        private static void Visit(Element element, Node parent, int depth, Dictionary<object, string> names, List<Node> nodes)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
            {
                return;
            }

            AddNames(element, names);
            names.TryGetValue(element, out string name);
            var node = new Node { Element = element, Parent = parent, Depth = depth, Name = string.IsNullOrEmpty(name) ? element.StyleId : name };
            nodes.Add(node);

            if (element is Page page)
            {
                foreach (ToolbarItem toolbarItem in page.ToolbarItems)
                {
                    Visit(toolbarItem, node, depth + 1, names, nodes);
                }
            }

            if (element is IPageContainer<Page> container)
            {
                // A NavigationPage (or tabbed page) shows only its current page.
                Visit(container.CurrentPage, node, depth + 1, names, nodes);
                return;
            }

            if (element is ListView listView)
            {
                VisitListView(listView, node, depth + 1, names, nodes);
                return;
            }

            if (element is Picker picker)
            {
                for (int i = 0; i < picker.Items.Count; i++)
                {
                    // The Android Picker renderer shows only the selected item and lists the
                    // choices in a dialog once it is tapped. Here every choice becomes an indexed
                    // row node straight away, so commands can select it without opening anything.
                    nodes.Add(new Node { Parent = node, Owner = node, Depth = depth + 1, List = picker, Item = picker.Items[i], Index = i, ItemText = picker.Items[i] });
                }

                return;
            }

            if (element is ViewCell viewCell)
            {
                Visit(viewCell.View, node, depth + 1, names, nodes);
                return;
            }

            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                Visit(child, node, depth + 1, names, nodes);
            }
        }

        private static void VisitListView(ListView list, Node listNode, int depth, Dictionary<object, string> names, List<Node> nodes)
        {
            Visit(list.Header as Element, listNode, depth, names, nodes);
            IList<object> groups = ItemsOf(list);
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < groups.Count; g++)
                {
                    IList<object> items = (groups[g] as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                    for (int i = 0; i < items.Count; i++)
                    {
                        AddItem(list, listNode, depth, g, i, items[i], CellOf(list, g, i), names, nodes);
                    }
                }
            }
            else
            {
                for (int i = 0; i < groups.Count; i++)
                {
                    // With no ItemTemplate no cell is realized, so the row's text falls back to
                    // the item's ToString in AddItem.
                    AddItem(list, listNode, depth, -1, i, groups[i], list.ItemTemplate == null ? null : CellOf(list, -1, i), names, nodes);
                }
            }

            Visit(list.Footer as Element, listNode, depth, names, nodes);
        }

        private static void AddItem(Element list, Node listNode, int depth, int group, int index, object item, Element content, Dictionary<object, string> names, List<Node> nodes)
        {
            var itemNode = new Node { Parent = listNode, Owner = listNode, Depth = depth, List = list, Item = item, Group = group, Index = index };
            nodes.Add(itemNode);
            int first = nodes.Count;
            Visit(content, itemNode, depth + 1, names, nodes);
            var texts = nodes.Skip(first).Where(n => n.Element != null).Select(n => ShortOf(n.Element)).Where(t => !string.IsNullOrEmpty(t)).ToList();
            itemNode.ItemText = texts.Count > 0 ? string.Join(" | ", texts) : Convert.ToString(item);
        }

        /// <summary>
        /// Finds the rows of lists from outside Xamarin.Forms (the stand-in SfListView,
        /// SfDataGrid …): under a view with an ItemsSource, each tappable view whose
        /// BindingContext is one of the items is an item row.
        /// </summary>
        private static void MarkRows(List<Node> nodes)
        {
            for (int l = 0; l < nodes.Count; l++)
            {
                Element list = nodes[l].Element;
                if (list == null || list is ListView || list is Picker || FindProperty(list.GetType(), "ItemsSource") == null)
                {
                    continue;
                }

                var items = new HashSet<object>(ItemsOf(list), ReferenceComparer.Instance);
                int index = 0;
                int end = l + 1;
                while (end < nodes.Count && nodes[end].Depth > nodes[l].Depth)
                {
                    end++;
                }

                for (int i = l + 1; i < end; i++)
                {
                    Node node = nodes[i];
                    if (node.Owner == null && !InsideItem(node) && node.Element is View view && view.BindingContext != null
                        && items.Contains(view.BindingContext) && view.Parent?.BindingContext != view.BindingContext)
                    {
                        node.List = list;
                        node.Owner = nodes[l];
                        node.Item = view.BindingContext;
                        node.Index = index++;
                        var texts = new List<string>();
                        for (int j = i + 1; j < end && nodes[j].Depth > node.Depth; j++)
                        {
                            if (nodes[j].Element != null && !RepeatsParent(nodes[j]))
                            {
                                texts.Add(ShortOf(nodes[j].Element));
                            }
                        }

                        texts.RemoveAll(string.IsNullOrEmpty);
                        node.ItemText = texts.Count > 0 ? string.Join(" | ", texts) : Convert.ToString(node.Item);
                    }
                }
            }
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y) || (x is ValueType && object.Equals(x, y)) || (x is string && object.Equals(x, y));
            }

            public int GetHashCode(object obj)
            {
                return obj is ValueType || obj is string ? obj.GetHashCode() : RuntimeHelpers.GetHashCode(obj);
            }
        }

        private static void AddNames(Element element, Dictionary<object, string> names)
        {
            if (NameScope.GetNameScope(element) is NameScope scope && nameScopeValues?.GetValue(scope) is IDictionary<object, string> values)
            {
                foreach (KeyValuePair<object, string> pair in values)
                {
                    names[pair.Key] = pair.Value;
                }
            }
        }

        private static string TypeName(Type type)
        {
            string name = type.Name;
            int tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }
    }
}
