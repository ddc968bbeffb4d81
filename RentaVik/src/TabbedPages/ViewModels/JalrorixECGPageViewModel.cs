/*
 * Hands its navigation service to ViewModelBase and adds nothing else: no fields, commands or
 * navigation overrides.
 */
using RentaVik.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Mvvm;

namespace RentaVik.TabbedPages.ViewModels
{
    public class JalrorixECGPageViewModel : ViewModelBase
    {

        public JalrorixECGPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {

        }
    }
}
