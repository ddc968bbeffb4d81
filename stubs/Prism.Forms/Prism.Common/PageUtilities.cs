// Stand-in for Prism.Common.PageUtilities: lifecycle calls on a page and its view model, and finding pages in the
// Xamarin.Forms page tree (the "screen" here; nothing is drawn).
using System;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        public static void OnNavigatedFrom(object page, INavigationParameters parameters)
        {
            InvokeViewAndViewModelAction<INavigatedAware>(page, v => v.OnNavigatedFrom(parameters));
        }

        public static void OnNavigatedTo(object page, INavigationParameters parameters)
        {
            InvokeViewAndViewModelAction<INavigatedAware>(page, v => v.OnNavigatedTo(parameters));
        }

        internal static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAction)
            {
                action(viewAction);
            }
            if (view is BindableObject bindable && bindable.BindingContext is T viewModelAction && !ReferenceEquals(bindable.BindingContext, view))
            {
                action(viewModelAction);
            }
        }

        // Initialize reaches the children of a tabbed page, navigated-to/from its current tab.
        internal static void Initialize(Page page, INavigationParameters parameters)
        {
            // This stub calls only IInitialize; Prism's own initialization also runs
            // IInitializeAsync and IAutoInitialize.
            InvokeViewAndViewModelAction<IInitialize>(page, v => v.Initialize(parameters));
            if (page is TabbedPage tabbed)
            {
                foreach (var child in tabbed.Children)
                {
                    Initialize(child, parameters);
                }
            }
        }

        internal static void NavigatedFrom(Page page, INavigationParameters parameters)
        {
            OnNavigatedFrom(page, parameters);
            if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
            {
                OnNavigatedFrom(tabbed.CurrentPage, parameters);
            }
        }

        internal static void NavigatedTo(Page page, INavigationParameters parameters)
        {
            OnNavigatedTo(page, parameters);
            if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
            {
                OnNavigatedTo(tabbed.CurrentPage, parameters);
            }
        }

        // Destroys a removed page with everything it holds, then lets go of its view model.
        internal static void Destroy(Page page)
        {
            if (page == null)
            {
                return;
            }
            if (page is NavigationPage navigation)
            {
                var stack = navigation.Navigation.NavigationStack;
                for (int i = stack.Count - 1; i >= 0; i--)
                {
                    Destroy(stack[i]);
                }
            }
            else if (page is TabbedPage tabbed)
            {
                foreach (var child in tabbed.Children)
                {
                    Destroy(child);
                }
            }
            else if (page is FlyoutPage flyout)
            {
                Destroy(flyout.Detail);
                Destroy(flyout.Flyout);
            }
            InvokeViewAndViewModelAction<IDestructible>(page, v => v.Destroy());
            page.BindingContext = null;
        }

        // The page a person sees: the main page or the last modal, down through navigation, tabs and flyout detail.
        internal static Page GetCurrentPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return null;
            }
            var modals = main.Navigation.ModalStack;
            return Leaf(modals.Count > 0 ? modals[modals.Count - 1] : main);
        }

        internal static Page Leaf(Page page)
        {
            while (true)
            {
                var next = page is NavigationPage navigation ? navigation.CurrentPage
                    : page is TabbedPage tabbed ? tabbed.CurrentPage
                    : page is FlyoutPage flyout ? flyout.Detail
                    : null;
                if (next == null)
                {
                    return page;
                }
                page = next;
            }
        }

        internal static Page FindPage(Element element)
        {
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }
            return (Page)element;
        }

        internal static NavigationPage FindNavigationPage(Page page)
        {
            Element element = page;
            while (element is Page && !(element is NavigationPage))
            {
                element = element.Parent;
            }
            return element as NavigationPage;
        }

        internal static Page Root(Page page)
        {
            while (page.Parent is Page parent)
            {
                page = parent;
            }
            return page;
        }
    }
}
