// Stand-in for Prism's page navigation service: builds the registered pages named in a URI and puts them into the
// Xamarin.Forms page tree (MainPage, NavigationPage stacks, modal stack). No renderer: nothing is drawn.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Mvvm;
using Prism.Unity;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Builds the pages named in each slash-separated URI segment, gives every page the query of
    /// its segment plus the passed parameters, and puts them into the Xamarin.Forms page tree: a
    /// leading slash, or a first navigation with no MainPage and no owning page, replaces MainPage
    /// and pops its modal stack. Each push and pop here runs with animation off, whereas Prism's
    /// NavigateAsync and GoBackAsync animate unless told not to.
    /// </summary>
    internal sealed class PageNavigationService : INavigationService
    {
        private readonly UnityContainerExtension _container;
        private readonly Page _page;

        // page: the page this service belongs to; null means the current top page (the app-level service).
        internal PageNavigationService(UnityContainerExtension container, Page page)
        {
            _container = container;
            _page = page;
        }

        internal static INavigationService For(Page page)
        {
            if (!(Application.Current is PrismApplicationBase app) || !(app.Container is UnityContainerExtension container))
            {
                throw new InvalidOperationException("Navigation needs a running PrismApplication.");
            }
            return new PageNavigationService(container, page);
        }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                await NavigateInternalAsync(name, parameters);
                return new NavigationResult(null);
            }
            catch (Exception ex)
            {
                return Fail($"NavigateAsync(\"{name}\")", ex);
            }
        }

        public async Task<INavigationResult> GoBackAsync()
        {
            try
            {
                await GoBackInternalAsync(new NavigationParameters());
                return new NavigationResult(null);
            }
            catch (Exception ex)
            {
                return Fail("GoBackAsync()", ex);
            }
        }

        private static INavigationResult Fail(string call, Exception ex)
        {
            Console.Error.WriteLine($"Prism navigation {call} failed: {ex}");
            return new NavigationResult(ex);
        }

        private async Task NavigateInternalAsync(string uri, INavigationParameters parameters)
        {
            var app = Application.Current ?? throw new InvalidOperationException("There is no Application.Current.");
            // A page still being built for the first navigation navigates from itself: Xamarin.Forms keeps its
            // modal pushes until the page is shown.
            bool absolute = uri.StartsWith("/") || (app.MainPage == null && _page == null);
            var segments = uri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
            {
                throw new ArgumentException($"The navigation URI '{uri}' names no page.");
            }

            // Build every page first, each with its own parameters (query of its segment + the given ones).
            var pages = new List<(Page Page, NavigationParameters Parameters)>();
            foreach (var segment in segments)
            {
                int q = segment.IndexOf('?');
                var segmentParameters = new NavigationParameters(q < 0 ? null : segment.Substring(q + 1));
                if (parameters != null)
                {
                    foreach (var entry in parameters)
                    {
                        segmentParameters.Add(entry.Key, entry.Value);
                    }
                }
                var page = _container.CreatePage(q < 0 ? segment : segment.Substring(0, q));
                if (ViewModelLocator.GetAutowireViewModel(page) == null)
                {
                    ViewModelLocator.SetAutowireViewModel(page, true);
                }
                pages.Add((page, segmentParameters));
            }
            foreach (var (page, pageParameters) in pages)
            {
                PageUtilities.Initialize(page, pageParameters);
            }

            // A NavigationPage takes the pages that follow it; what remains is shown one unit after the other.
            var units = new List<Page>();
            NavigationPage open = null;
            foreach (var (page, _) in pages)
            {
                if (open != null && !(page is NavigationPage))
                {
                    await open.PushAsync(page, false);
                    continue;
                }
                units.Add(page);
                open = page as NavigationPage;
            }

            var from = PageUtilities.GetCurrentPage();
            var removed = new List<Page>();
            int first = 0;
            if (absolute)
            {
                var main = app.MainPage;
                if (main != null)
                {
                    while (main.Navigation.ModalStack.Count > 0)
                    {
                        removed.Add(await main.Navigation.PopModalAsync(false));
                    }
                    removed.Add(main);
                }
                app.MainPage = units[0];
                first = 1;
            }
            for (int i = first; i < units.Count; i++)
            {
                var context = i == 0 ? _page ?? PageUtilities.GetCurrentPage() : PageUtilities.Leaf(units[i - 1]);
                await ShowAsync(app, context, units[i]);
            }

            var lastParameters = pages[pages.Count - 1].Parameters;
            if (from != null)
            {
                PageUtilities.NavigatedFrom(from, lastParameters);
            }
            foreach (var (page, pageParameters) in pages)
            {
                PageUtilities.NavigatedTo(page, pageParameters);
            }
            foreach (var page in removed)
            {
                PageUtilities.Destroy(page);
            }
        }

        // Pushed onto the context's NavigationPage when it has one, else shown modally.
        private static async Task ShowAsync(Application app, Page context, Page page)
        {
            var navigation = context == null ? null : PageUtilities.FindNavigationPage(context);
            if (navigation != null && !(page is NavigationPage))
            {
                await navigation.PushAsync(page, false);
                return;
            }
            await (app.MainPage ?? context).Navigation.PushModalAsync(page, false);
        }

        private async Task GoBackInternalAsync(INavigationParameters parameters)
        {
            var app = Application.Current ?? throw new InvalidOperationException("There is no Application.Current.");
            var page = _page ?? PageUtilities.GetCurrentPage() ?? throw new InvalidOperationException("There is no page to go back from.");
            var navigation = PageUtilities.FindNavigationPage(page);
            var modals = app.MainPage.Navigation.ModalStack;
            Page removed;
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1)
            {
                removed = await navigation.PopAsync(false);
            }
            else if (modals.Count > 0 && modals[modals.Count - 1] == PageUtilities.Root(page))
            {
                removed = await app.MainPage.Navigation.PopModalAsync(false);
            }
            else
            {
                throw new InvalidOperationException($"There is no page to go back to from {page.GetType().Name}.");
            }
            PageUtilities.NavigatedFrom(PageUtilities.Leaf(removed), parameters);
            var revealed = PageUtilities.GetCurrentPage();
            if (revealed != null)
            {
                PageUtilities.NavigatedTo(revealed, parameters);
            }
            PageUtilities.Destroy(removed);
        }
    }
}
