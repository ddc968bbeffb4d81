// Stand-in for Prism.Navigation.Xaml: {prism:NavigateTo Name} and {prism:GoBack} as commands that navigate with the
// service of the page holding the target element. Nothing is drawn.
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Navigation.Xaml
{
    [ContentProperty(nameof(Name))]
    public class NavigateToExtension : NavigationExtensionBase
    {
        public string Name { get; set; }

        public Page SourcePage { get; set; }

        protected override Task Navigate(INavigationService navigationService) => navigationService.NavigateAsync(Name);

        protected override Page Source => SourcePage;
    }

    public class GoBackExtension : NavigationExtensionBase
    {
        protected override Task Navigate(INavigationService navigationService) => navigationService.GoBackAsync();
    }

    public abstract class NavigationExtensionBase : IMarkupExtension<ICommand>, ICommand
    {
        private Element _target;

        public event EventHandler CanExecuteChanged;

        protected abstract Task Navigate(INavigationService navigationService);

        protected virtual Page Source => null;

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            _target = target?.TargetObject as Element;
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        public bool CanExecute(object parameter) => true;

        // The page is looked up when the command runs, when the element sits in the page tree.
        public async void Execute(object parameter)
        {
            var page = Source ?? PageUtilities.FindPage(_target);
            if (page == null)
            {
                Console.Error.WriteLine("Prism navigation extension: no page holds the command's element.");
                return;
            }
            await Navigate(PageNavigationService.For(page));
        }
    }
}
