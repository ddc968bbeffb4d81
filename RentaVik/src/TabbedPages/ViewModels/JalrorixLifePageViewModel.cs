/*
 * Plain internal class with no base class and only an empty constructor.
 */
namespace RentaVik.TabbedPages.ViewModels
{
    class JalrorixLifePageViewModel
    {
        public JalrorixLifePageViewModel()
        {
        }
    }
}
