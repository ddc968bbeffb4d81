using Prism.Services;

namespace RentaVik.Services
{
    /// <summary>
    /// The app's IPageDialogService: alerts, action sheets and prompts on the current page.
    /// </summary>
    public class CustomDialogService : PageDialogService
    {
    }
}
