/*
 * View model whose only work is passing the navigation service to ViewModelBase; it has no state
 * or commands.
 */
using RentaVik.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Mvvm;

namespace RentaVik.TabbedPages.ViewModels
{
    public class JalrorixS68PageViewModel : ViewModelBase
    {

        public JalrorixS68PageViewModel(INavigationService navigationService)
            : base(navigationService)
        {

        }
    }
}
