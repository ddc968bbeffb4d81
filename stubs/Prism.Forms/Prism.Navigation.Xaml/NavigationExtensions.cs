// Stand-in for Prism.Navigation.Xaml: {prism:NavigateTo Name} and {prism:GoBack} as commands that navigate with the
// service of the page holding the target element. Nothing is drawn.
using System;
using System.Windows.Input;
using Prism.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Navigation.Xaml
{
    [ContentProperty(nameof(Name))]
    public class NavigateToExtension : IMarkupExtension<ICommand>, ICommand
    {
        private Element _target;

        public string Name { get; set; }

        public Page SourcePage { get; set; }

        public event EventHandler CanExecuteChanged;

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            _target = NavigationExtensionHelper.Target(serviceProvider);
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter)
        {
            var navigationService = NavigationExtensionHelper.ServiceFor(SourcePage, _target);
            if (navigationService != null)
            {
                await navigationService.NavigateAsync(Name);
            }
        }
    }

    public class GoBackExtension : IMarkupExtension<ICommand>, ICommand
    {
        private Element _target;

        public event EventHandler CanExecuteChanged;

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            _target = NavigationExtensionHelper.Target(serviceProvider);
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter)
        {
            var navigationService = NavigationExtensionHelper.ServiceFor(null, _target);
            if (navigationService != null)
            {
                await navigationService.GoBackAsync();
            }
        }
    }

    internal static class NavigationExtensionHelper
    {
        internal static Element Target(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            return target?.TargetObject as Element;
        }

        // The page is looked up when the command runs, when the element sits in the page tree.
        internal static INavigationService ServiceFor(Page sourcePage, Element target)
        {
            var page = sourcePage ?? PageUtilities.FindPage(target);
            if (page == null)
            {
                Console.Error.WriteLine("Prism navigation extension: no page holds the command's element.");
                return null;
            }
            return PageNavigationService.For(page);
        }
    }
}
