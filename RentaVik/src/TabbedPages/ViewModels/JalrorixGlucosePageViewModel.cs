/*
 * Passes the navigation service to ViewModelBase and defines no state, commands or navigation
 * handling of its own.
 */
using RentaVik.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Mvvm;

namespace RentaVik.TabbedPages.ViewModels
{
    public class JalrorixGlucosePageViewModel : ViewModelBase
    {

        public JalrorixGlucosePageViewModel(INavigationService navigationService)
            : base(navigationService)
        {

        }
    }
}
