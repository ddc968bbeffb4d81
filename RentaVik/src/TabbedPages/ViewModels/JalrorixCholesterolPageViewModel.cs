/*
 * View model that only hands the navigation service to ViewModelBase, with no state, commands or
 * overrides.
 */
using RentaVik.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Mvvm;

namespace RentaVik.TabbedPages.ViewModels
{
    public class JalrorixCholesterolPageViewModel : ViewModelBase
    {

        public JalrorixCholesterolPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {

        }
    }
}
