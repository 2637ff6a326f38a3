// Stands in for the Android platform head (no Android here): the platform's navigation, set as
// the Inner of the Application's NavigationProxy as Xamarin.Forms.Platform.Android does. It holds
// the modal stack, and a push stack for pages pushed where there is no NavigationPage (Android
// refuses that; here it works so such a page can still be shown).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FormsHost
{
    internal sealed class HostNavigation : INavigation
    {
        private readonly Application application;
        private readonly Action changed;
        private readonly List<Page> modals = new List<Page>();
        // Pages pushed over a root (MainPage or a modal) that is not a NavigationPage.
        private readonly Dictionary<Page, List<Page>> pushed = new Dictionary<Page, List<Page>>();

        public HostNavigation(Application application, Action changed)
        {
            this.application = application;
            this.changed = changed;
        }

        public IReadOnlyList<Page> ModalStack
        {
            get { return modals.ToList(); }
        }

        public IReadOnlyList<Page> NavigationStack
        {
            get
            {
                Page root = CurrentRoot;
                if (root == null)
                {
                    return new List<Page>();
                }

                return new[] { root }.Concat(PushedOver(root)).ToList();
            }
        }

        /// <summary>
        /// The top modal, else MainPage.
        /// </summary>
        public Page CurrentRoot
        {
            get { return modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage; }
        }

        /// <summary>
        /// Pages pushed over <paramref name="root"/> without a NavigationPage, bottom first.
        /// </summary>
        public IReadOnlyList<Page> PushedOver(Page root)
        {
            return root != null && pushed.TryGetValue(root, out List<Page> list) ? list.ToList() : new List<Page>();
        }

        /// <summary>
        /// MainPage was replaced: like Android's Platform.SetPage, start from a clean stack.
        /// </summary>
        public void Reset()
        {
            foreach (Page page in pushed.Values.SelectMany(p => p).Concat(modals))
            {
                page.Parent = null;
            }

            modals.Clear();
            pushed.Clear();
        }

        public Task PushAsync(Page page)
        {
            return PushAsync(page, true);
        }

        public Task PushAsync(Page page, bool animated)
        {
            Page root = CurrentRoot ?? throw new InvalidOperationException("There is no page to push on.");
            if (!pushed.TryGetValue(root, out List<Page> list))
            {
                list = new List<Page>();
                pushed[root] = list;
            }

            if (list.Contains(page))
            {
                throw new InvalidOperationException("The page is already on the navigation stack.");
            }

            // Parented to the root (resources; and Page's default back key does not take it for a
            // modal) and navigating through the application, like a modal.
            page.Parent = root;
            page.NavigationProxy.Inner = application.NavigationProxy;
            list.Add(page);
            changed();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            return PopAsync(true);
        }

        public Task<Page> PopAsync(bool animated)
        {
            Page root = CurrentRoot;
            if (root == null || !pushed.TryGetValue(root, out List<Page> list) || list.Count == 0)
            {
                return Task.FromResult<Page>(null);
            }

            Page page = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            page.Parent = null;
            changed();
            return Task.FromResult(page);
        }

        public Task PopToRootAsync()
        {
            return PopToRootAsync(true);
        }

        public Task PopToRootAsync(bool animated)
        {
            Page root = CurrentRoot;
            if (root != null && pushed.TryGetValue(root, out List<Page> list))
            {
                foreach (Page page in list)
                {
                    page.Parent = null;
                }

                list.Clear();
                changed();
            }

            return Task.CompletedTask;
        }

        public Task PushModalAsync(Page page)
        {
            return PushModalAsync(page, true);
        }

        public Task PushModalAsync(Page page, bool animated)
        {
            // Application's own NavigationImpl has parented the page and raises ModalPushed.
            modals.Add(page);
            changed();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            return PopModalAsync(true);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
            {
                throw new InvalidOperationException("PopModalAsync failed because the modal stack is empty.");
            }

            Page page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            foreach (Page over in PushedOver(page))
            {
                over.Parent = null;
            }

            pushed.Remove(page);
            changed();
            return Task.FromResult(page);
        }

        public void InsertPageBefore(Page page, Page before)
        {
            KeyValuePair<Page, List<Page>> stack = pushed.FirstOrDefault(p => p.Value.Contains(before));
            List<Page> list = stack.Value ?? throw new ArgumentException("The page to insert before is not on a navigation stack.", nameof(before));
            page.Parent = stack.Key;
            page.NavigationProxy.Inner = application.NavigationProxy;
            list.Insert(list.IndexOf(before), page);
            changed();
        }

        public void RemovePage(Page page)
        {
            List<Page> list = pushed.Values.FirstOrDefault(l => l.Contains(page));
            if (list == null)
            {
                throw new ArgumentException("The page is not on a navigation stack; a root cannot be removed.", nameof(page));
            }

            list.Remove(page);
            page.Parent = null;
            changed();
        }
    }
}
