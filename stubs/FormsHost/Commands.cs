// Stands in for the Android platform head (no Android here): the user's input. Touches, typing,
// list selection and the back key are turned into what the Android renderers would send to
// the Forms elements, and alerts, action sheets and prompts are kept open until answered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// Turns one command line, a verb plus the rest of the line, into what the Android platform
    /// would send to the shown Xamarin.Forms elements, and answers with a line saying what was done
    /// or, starting with "!", why not. Each input verb runs its work on the UI thread through
    /// ui.Invoke. Targets are looked up among Host.VisibleNodes: by x:Name, shown text, title,
    /// placeholder, image file or type name, or through a slash path into list items. Dialogs keeps
    /// every alert, action sheet and prompt received through MessagingCenter open in a locked list
    /// until it is answered, and treats the app's message popup as one more dialog. While any of
    /// these is open, tap, type and select are refused. The focused element is shared state between
    /// taps and typing, and Reset clears it.
    /// </summary>
    internal static class Commands
    {
        private static VisualElement focused;

        /// <summary>
        /// Forgets the focused view (a new app is started).
        /// </summary>
        public static void Reset()
        {
            focused = null;
        }

        /// <summary>
        /// Runs one command; returns a line saying what was done (or why not).
        /// </summary>
        public static string Run(string verb, string rest, UiThread ui)
        {
            switch (verb)
            {
                case "":
                case "show":
                    return null;
                case "wait":
                    if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) || seconds < 0)
                    {
                        return "! usage: wait <seconds>";
                    }

                    ui.Sleep(TimeSpan.FromSeconds(seconds));
                    return null;
                case "quit":
                    return ui.Invoke(() =>
                    {
                        Host.App?.SendSleep();
                        return "bye";
                    });
                case "tap":
                    return ui.Invoke(() => Tap(rest));
                case "type":
                    return ui.Invoke(() => TypeText(rest));
                case "select":
                    return ui.Invoke(() => Select(rest));
                case "answer":
                    return ui.Invoke(() => Dialogs.Answer(rest));
                case "back":
                    return ui.Invoke(Back);
                case "swipe":
                    return ui.Invoke(() => Swipe(rest));
                case "sign":
                    return ui.Invoke(() => Sign(rest));
                default:
                    return "! unknown command '" + verb + "' (show, tap, type, select, answer, back, swipe, sign, wait, quit)";
            }
        }

        private static string Tap(string key)
        {
            if (key.Length == 0)
            {
                return "! usage: tap <name or text>";
            }

            if (Dialogs.Top != null)
            {
                return "! a dialog is open: answer it first";
            }

            Node node = Find(key);
            if (node == null)
            {
                return "! nothing called or showing '" + key + "'";
            }

            for (Node n = node; n != null; n = n.Parent)
            {
                string done = TapOne(n);
                if (done != null)
                {
                    // Say where the touch landed when a container took it.
                    return n == node || done.StartsWith("!", StringComparison.Ordinal) ? done : done + " (at " + What(node) + ")";
                }
            }

            return "! " + Screen.Describe(node) + " does not respond to a tap";
        }

        /// <summary>
        /// A tap on a button of the message popup (the answer command).
        /// </summary>
        internal static string Press(Node node)
        {
            return TapOne(node);
        }

        /// <summary>
        /// What a touch on this node does, or null to let its parent take the touch.
        /// </summary>
        private static string TapOne(Node node)
        {
            if (node.Element == null)
            {
                return node.List == null ? null : TapItem(node);
            }

            Element element = node.Element;
            if (element is VisualElement visual && (!visual.IsEnabled || visual.InputTransparent))
            {
                return visual.IsEnabled ? null : "! cannot tap " + Screen.Describe(node);
            }

            switch (element)
            {
                case Button button:
                    // Only Clicked is raised; the Android button renderer also sends Pressed and
                    // Released around a real touch, and those are never raised here.
                    button.SendClicked();
                    return "tapped " + What(node);
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    return "tapped " + What(node);
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return "toggled " + Screen.Describe(node);
                case ToolbarItem toolbarItem:
                    ((IMenuItemController)toolbarItem).Activate();
                    return "tapped " + What(node);
                case InputView input:
                    Focus(input);
                    return "focused " + Screen.Describe(node);
            }

            if (element is View view)
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Count > 0)
                {
                    foreach (TapGestureRecognizer tap in taps)
                    {
                        // Every tap recognizer on the view fires once for a single tap, including
                        // one with NumberOfTapsRequired of 2 or more; on Android such a recognizer
                        // waits for that many taps.
                        tap.SendTapped(view);
                    }

                    return "tapped " + What(node);
                }
            }

            if (RaiseClicked(element))
            {
                return "tapped " + What(node);
            }

            return null;
        }

        /// <summary>
        /// A control outside Xamarin.Forms with a Clicked event and no tap recognizer of its
        /// own: its Clicked event, then its Command.
        /// </summary>
        private static bool RaiseClicked(Element element)
        {
            FieldInfo clicked = null;
            for (System.Type type = element.GetType(); type != null && clicked == null; type = type.BaseType)
            {
                clicked = type.GetEvent("Clicked", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) == null
                    ? null
                    : type.GetField("Clicked", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            }

            if (clicked == null)
            {
                return false;
            }

            (clicked.GetValue(element) as Delegate)?.DynamicInvoke(element, EventArgs.Empty);
            if (Screen.Read(element, "Command") is ICommand command)
            {
                object parameter = Screen.Read(element, "CommandParameter");
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }

            return true;
        }

        private static string TapItem(Node item)
        {
            return SelectItem(item.Parent, item.Group, item.Index, item.Item) ?? "! " + Screen.Describe(item.Parent) + " cannot select items";
        }

        private static string SelectItem(Node listNode, int group, int index, object item)
        {
            Element list = listNode.Element;
            string what = "selected [" + index + "] " + Convert.ToString(item) + " in " + Screen.Describe(listNode);
            switch (list)
            {
                case ListView listView:
                    Cell cell = listView.ItemTemplate == null ? null : Screen.CellOf(listView, group, index);
                    if (group >= 0)
                    {
                        listView.NotifyRowTapped(group, index, cell);
                    }
                    else
                    {
                        listView.NotifyRowTapped(index, cell);
                    }

                    return what;
                case Picker picker:
                    picker.SelectedIndex = index;
                    return what;
            }

            return null;
        }

        private static string TypeText(string rest)
        {
            if (Dialogs.Top != null)
            {
                return "! a dialog is open: answer it first";
            }

            // The name may be quoted when it has spaces: type "Employee ID" 1234.
            int space = rest.StartsWith("\"", StringComparison.Ordinal) ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
            string key = (space <= 0 ? rest : rest.Substring(0, space)).Trim('"');
            string text = space <= 0 || space >= rest.Length ? string.Empty : rest.Substring(space + 1);
            if (key.Length == 0)
            {
                return "! usage: type <name> <text>";
            }

            Node node = Find(key);
            if (node?.Element == null)
            {
                return "! nothing called or showing '" + key + "'";
            }

            Element element = node.Element;
            if (element is VisualElement visual && !visual.IsEnabled)
            {
                return "! cannot type into " + Screen.Describe(node);
            }

            if (element is VisualElement target)
            {
                Focus(target);
            }

            PropertyInfo property = Screen.FindProperty(element.GetType(), "Text");
            if (property == null || !property.CanWrite || property.PropertyType != typeof(string))
            {
                property = Screen.FindProperty(element.GetType(), "Value");
                if (property == null || !property.CanWrite)
                {
                    return "! " + Screen.Describe(node) + " takes no text";
                }

                System.Type valueType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value = text;
                if (valueType != typeof(object) && text.Length == 0)
                {
                    // Cleared: null, or zero for a plain number.
                    value = valueType == property.PropertyType && valueType.IsValueType ? Activator.CreateInstance(valueType) : null;
                }
                else if (valueType != typeof(object))
                {
                    try
                    {
                        value = Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        return "! " + Screen.Describe(node) + " takes a " + valueType.Name + ", not " + Screen.Quote(text);
                    }
                }

                property.SetValue(element, value);
            }
            else
            {
                // The whole text replaces the old value in one set, so TextChanged fires once. The
                // Android entry renderer updates Text on each keystroke.
                property.SetValue(element, text);
            }

            // The keyboard's done key: like Android's entry renderer, focus goes, then Completed.
            if (element is VisualElement done && done.IsFocused)
            {
                done.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }

            focused = null;
            switch (element)
            {
                case Entry entry:
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.SendCompleted();
                    break;
                case SearchBar searchBar:
                    ((ISearchBarController)searchBar).OnSearchButtonPressed();
                    break;
            }

            return "typed " + Screen.Quote(text) + " into " + Screen.Describe(node);
        }

        private static string Select(string rest)
        {
            if (Dialogs.Top != null)
            {
                return "! a dialog is open: answer it first";
            }

            int space = rest.LastIndexOf(' ');
            if (space < 0 || !int.TryParse(rest.Substring(space + 1), out int index))
            {
                return "! usage: select <list name> <index>";
            }

            string key = rest.Substring(0, space).Trim();
            List<Node> nodes = Host.VisibleNodes(true);
            Node node = Find(key, nodes);
            if (node?.Element == null)
            {
                return "! nothing called or showing '" + key + "'";
            }

            List<Node> items = nodes.Where(n => n.Owner == node).ToList();
            if (index < 0 || index >= items.Count)
            {
                return "! " + Screen.Describe(node) + " has " + items.Count + " items";
            }

            // A row of a list from outside Xamarin.Forms takes the tap itself.
            Node item = items[index];
            string done = item.Element == null ? SelectItem(node, item.Group, item.Index, item.Item) : TapOne(item);
            if (done != null && item.Element != null && !done.StartsWith("!", StringComparison.Ordinal))
            {
                done = "selected [" + index + "] " + Screen.Quote(item.ItemText) + " in " + Screen.Describe(node);
            }

            return done ?? "! " + Screen.Describe(node) + " cannot select items";
        }

        /// <summary>
        /// A swipe (e.g. down on a pull-to-refresh): the element's or an ancestor's swipe
        /// recognizers for that direction.
        /// </summary>
        private static string Swipe(string rest)
        {
            int space = rest.LastIndexOf(' ');
            if (space < 0 || !Enum.TryParse(rest.Substring(space + 1), true, out SwipeDirection direction))
            {
                return "! usage: swipe <name or text> <up|down|left|right>";
            }

            Node node = Find(rest.Substring(0, space).Trim());
            for (Node n = node; n != null; n = n.Parent)
            {
                if (n.Element is View view && view.IsEnabled)
                {
                    var swipes = view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(g => g.Direction.HasFlag(direction)).ToList();
                    if (swipes.Count > 0)
                    {
                        // The recognizers are fired directly with the direction. Their Threshold,
                        // the distance a finger must move on Android before a swipe counts, is
                        // never checked.
                        swipes.ForEach(g => g.SendSwiped(view, direction));
                        return "swiped " + direction.ToString().ToLowerInvariant() + " on " + What(n);
                    }
                }
            }

            return node == null ? "! nothing called or showing '" + rest.Substring(0, space).Trim() + "'" : "! nothing takes a swipe there";
        }

        /// <summary>
        /// A finger signing on a signature pad (the stand-in SignaturePadView takes strokes
        /// through AddStroke): one wavy stroke across it.
        /// </summary>
        private static string Sign(string key)
        {
            Node node = Find(key);
            MethodInfo addStroke = node?.Element?.GetType().GetMethod("AddStroke", new[] { typeof(IEnumerable<Point>) });
            if (addStroke == null)
            {
                return node == null ? "! nothing called or showing '" + key + "'" : "! " + Screen.Describe(node) + " is no signature pad";
            }

            var pad = (VisualElement)node.Element;
            double width = pad.Width > 0 ? pad.Width : 300;
            double height = pad.Height > 0 ? pad.Height : 100;
            // The stroke is fixed rather than a recorded finger path: 41 points with x running
            // from 10% to 90% of the width (0.1 + 0.02 × 40 = 0.9) and y swinging between 20% and
            // 80% of the height. On a pad not yet laid out, the 300 × 100 default gives x from 30
            // to 270 and y from 20 to 80.
            IEnumerable<Point> stroke = Enumerable.Range(0, 41)
                .Select(i => new Point(width * (0.1 + 0.02 * i), height * (0.5 + 0.3 * Math.Sin(i / 2.0))));
            addStroke.Invoke(pad, new object[] { stroke.ToList() });
            return "signed on " + Screen.Describe(node);
        }

        /// <summary>
        /// The back key: the top popup, else the page (which pops its NavigationPage or runs its
        /// own OnBackButtonPressed), else the top modal, else a page pushed without a
        /// NavigationPage; with nothing to close, Android would leave the app.
        /// </summary>
        private static string Back()
        {
            if (Dialogs.Top != null)
            {
                Dialogs.Top.Cancel();
                return "closed the dialog";
            }

            PopupPage popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                // Rg.Plugins.Popup asks the popup first; a popup that does not override
                // OnBackButtonPressed is closed (Page's own default would try to pop a modal).
                MethodInfo handler = popup.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
                if (handler != null && handler.DeclaringType != typeof(Page) && popup.SendBackButtonPressed())
                {
                    return "back: handled by popup " + popup.GetType().Name;
                }

                PopupNavigation.Instance.RemovePageAsync(popup);
                return "back: closed popup " + popup.GetType().Name;
            }

            HostNavigation navigation = Host.Navigation;
            Page root = navigation?.CurrentRoot;
            if (root == null)
            {
                return "! no page";
            }

            Page over = navigation.PushedOver(root).LastOrDefault();
            if ((over ?? root).SendBackButtonPressed())
            {
                return "back: handled by " + (over ?? root).GetType().Name;
            }

            if (over != null)
            {
                over.Navigation.PopAsync();
                return "back: popped " + over.GetType().Name;
            }

            if (navigation.ModalStack.Count > 0)
            {
                root.Navigation.PopModalAsync();
                return "back: closed modal " + root.GetType().Name;
            }

            return "back: nothing to close (Android would put the app in the background)";
        }

        private static void Focus(VisualElement element)
        {
            if (focused == element)
            {
                return;
            }

            if (focused != null && focused.IsFocused)
            {
                focused.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }

            focused = element;
            element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        /// <summary>
        /// The element the user means: on the top popup if one is open, else on the shown page;
        /// by x:Name, then by shown text, title or placeholder (exact, then ignoring case), then
        /// by image file, then by type name.
        /// </summary>
        private static string What(Node node)
        {
            return node.Owner == null ? Screen.Describe(node) : "[" + node.Index + "] " + Screen.Quote(node.ItemText) + " of " + Screen.Describe(node.Owner);
        }

        private static Node Find(string key)
        {
            return Find(key, Host.VisibleNodes(true));
        }

        private static Node Find(string key, List<Node> nodes)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            Node found = Match(key, nodes);
            if (found != null || key.IndexOf('/') < 0)
            {
                return found;
            }

            // A path narrows the search: "MyListView/2/Delete" is the element called or showing
            // Delete in item 2 of MyListView.
            List<Node> scope = nodes;
            foreach (string part in key.Split('/').Select(p => p.Trim()))
            {
                Node list = found;
                List<Node> items = list == null ? new List<Node>() : scope.Where(n => n.Owner == list).ToList();
                found = items.Count > 0 && int.TryParse(part, out int index) ? items.ElementAtOrDefault(index) : Match(part, scope);
                if (found == null)
                {
                    return null;
                }

                Node parent = found;
                scope = scope.Where(n => IsUnder(n, parent)).ToList();
            }

            return found;
        }

        private static bool IsUnder(Node node, Node ancestor)
        {
            for (Node n = node.Parent; n != null; n = n.Parent)
            {
                if (n == ancestor)
                {
                    return true;
                }
            }

            return false;
        }

        private static Node Match(string key, List<Node> nodes)
        {
            Func<Node, string>[] keys =
            {
                n => n.Name,
                n => n.Element == null ? n.ItemText : Screen.TextOf(n.Element),
                n => n.Element == null ? null : Screen.Read(n.Element, "Title") as string,
                n => n.Element == null ? null : Screen.Read(n.Element, "Placeholder") as string,
            };
            foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (Func<Node, string> read in keys)
                {
                    Node found = nodes.FirstOrDefault(n => string.Equals(read(n), key, comparison));
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return nodes.FirstOrDefault(n => n.Element != null && Screen.SourceOf(n.Element) is string source
                    && (string.Equals(source, key, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(System.IO.Path.GetFileNameWithoutExtension(source), key, StringComparison.OrdinalIgnoreCase)))
                ?? nodes.FirstOrDefault(n => n.Element != null && n.Element.GetType().Name == key);
        }
    }

    /// <summary>
    /// An alert, action sheet or prompt the app opened and the user has not answered yet.
    /// </summary>
    internal sealed class Dialog
    {
        public string Kind;
        public string Title;
        public string Message;
        public List<string> Buttons = new List<string>();
        public string CancelButton;
        public Func<string, string> Answer;

        public void Cancel()
        {
            Answer(CancelButton);
        }

        public override string ToString()
        {
            string text = Kind + " " + Screen.Quote(Title);
            if (!string.IsNullOrEmpty(Message))
            {
                text += " " + Screen.Quote(Message);
            }

            return text + " " + string.Join(" ", Buttons.Where(b => b != null).Select(b => "[" + b + "]"));
        }
    }

    /// <summary>
    /// Receives Page.DisplayAlert / DisplayActionSheet / DisplayPromptAsync (sent through
    /// MessagingCenter, as the Android platform receives them) and keeps them open.
    /// </summary>
    internal static class Dialogs
    {
        private static readonly object subscriber = new object();
        private static readonly object gate = new object();
        private static readonly List<Dialog> open = new List<Dialog>();

        /// <summary>
        /// The open alert, action sheet or prompt, else the app's message popup.
        /// </summary>
        public static Dialog Top
        {
            get
            {
                return Alert ?? MessagePopup();
            }
        }

        private static Dialog Alert
        {
            get
            {
                lock (gate)
                {
                    return open.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// The app's message popup (PopupShowDialogView, which DialogService.ShowDialog opens) is
        /// read and answered like an alert.
        /// </summary>
        public static bool IsMessagePopup(Page page)
        {
            return page is SolroNia.Views.PopupShowDialogView;
        }

        private static bool IsInside(Node node, Node ancestor)
        {
            for (Node n = node.Parent; n != null; n = n.Parent)
            {
                if (n == ancestor)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The message popup when it is the top popup, as a dialog: title, message and buttons.
        /// </summary>
        private static Dialog MessagePopup()
        {
            PopupPage popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (!IsMessagePopup(popup))
            {
                return null;
            }

            return Host.Invoke(() =>
            {
                List<Node> nodes = Screen.Walk(popup);
                Func<Node, bool> isButton = n => n.Element != null && Screen.Read(n.Element, "Command") is ICommand;
                List<Node> buttons = nodes.Where(isButton).ToList();
                // The labels outside the buttons: the title, then the message.
                List<string> texts = nodes.Where(n => n.Element is Label && !buttons.Any(b => IsInside(n, b)))
                    .Select(n => Screen.TextOf(n.Element)).ToList();
                var dialog = new Dialog { Kind = "message popup", Title = texts.FirstOrDefault(), Message = texts.ElementAtOrDefault(1) };
                dialog.Buttons.AddRange(buttons.Select(n => Screen.TextOf(n.Element)));
                dialog.Answer = button =>
                {
                    Node pressed = buttons.FirstOrDefault(n => Same(button, Screen.TextOf(n.Element)));
                    return pressed == null ? null : Commands.Press(pressed) + " in message popup " + Screen.Quote(dialog.Title);
                };
                return dialog;
            });
        }

        public static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                var dialog = new Dialog { Kind = "alert", Title = args.Title, Message = args.Message, CancelButton = args.Cancel };
                dialog.Buttons.Add(args.Accept);
                dialog.Buttons.Add(args.Cancel);
                dialog.Answer = button =>
                {
                    if (button == null)
                    {
                        return Close(dialog, () => args.SetResult(false), "outside");
                    }

                    if (args.Accept != null && Same(button, args.Accept))
                    {
                        return Close(dialog, () => args.SetResult(true), Screen.Quote(args.Accept));
                    }

                    if (args.Cancel != null && Same(button, args.Cancel))
                    {
                        return Close(dialog, () => args.SetResult(false), Screen.Quote(args.Cancel));
                    }

                    return null;
                };
                Show(dialog);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var dialog = new Dialog { Kind = "action sheet", Title = args.Title, CancelButton = args.Cancel };
                dialog.Buttons.AddRange(args.Buttons ?? Enumerable.Empty<string>());
                dialog.Buttons.Add(args.Destruction);
                dialog.Buttons.Add(args.Cancel);
                dialog.Answer = button =>
                {
                    string chosen = dialog.Buttons.FirstOrDefault(b => b != null && Same(button, b));
                    return chosen == null && button != null ? null : Close(dialog, () => args.SetResult(chosen), chosen == null ? "outside" : Screen.Quote(chosen));
                };
                Show(dialog);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) =>
            {
                var dialog = new Dialog { Kind = "prompt", Title = args.Title, Message = args.Message, CancelButton = args.Cancel };
                dialog.Buttons.Add(args.Accept);
                dialog.Buttons.Add(args.Cancel);
                dialog.Answer = button =>
                {
                    if (button == null || Same(button, args.Cancel))
                    {
                        return Close(dialog, () => args.SetResult(null), Screen.Quote(args.Cancel));
                    }

                    // The accept button keeps the initial value; any other text is typed, then accepted.
                    string value = Same(button, args.Accept) ? args.InitialValue ?? string.Empty : button;
                    return Close(dialog, () => args.SetResult(value), Screen.Quote(args.Accept) + " with " + Screen.Quote(value));
                };
                Show(dialog);
            });
        }

        /// <summary>
        /// The answer command: presses the button of the top dialog.
        /// </summary>
        public static string Answer(string button)
        {
            Dialog dialog = Top;
            if (dialog == null)
            {
                return "! no dialog is open";
            }

            return dialog.Answer(button) ?? "! the " + dialog.Kind + " has no button '" + button + "'";
        }

        public static void CancelAll()
        {
            Dialog dialog;
            while ((dialog = Alert) != null)
            {
                dialog.Cancel();
            }
        }

        private static void Show(Dialog dialog)
        {
            lock (gate)
            {
                open.Add(dialog);
            }

            Host.Note("opened " + dialog);
        }

        private static string Close(Dialog dialog, Action setResult, string button)
        {
            lock (gate)
            {
                open.Remove(dialog);
            }

            // The result continues the app's await; it runs on the main thread from here.
            setResult();
            return "answered " + button + " to " + dialog.Kind + " " + Screen.Quote(dialog.Title);
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
