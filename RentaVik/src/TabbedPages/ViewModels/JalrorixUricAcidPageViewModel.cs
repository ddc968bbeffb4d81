/*
 * Forwards its navigation service to ViewModelBase and defines no fields, commands or navigation
 * overrides of its own.
 */
using RentaVik.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Mvvm;

namespace RentaVik.TabbedPages.ViewModels
{
    public class JalrorixUricAcidPageViewModel : ViewModelBase
    {

        public JalrorixUricAcidPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {

        }
    }
}
