/*
 * Hands its navigation service to ViewModelBase and adds no fields, commands or navigation
 * overrides.
 */
using RentaVik.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Mvvm;

namespace RentaVik.TabbedPages.ViewModels
{
    public class JalrorixPageViewModel : ViewModelBase
    {

        public JalrorixPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {

        }
    }
}
