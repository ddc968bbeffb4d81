// Stand-in for Prism.Services page dialogs: alerts, action sheets and prompts go through the current top page's
// Xamarin.Forms DisplayAlert/DisplayActionSheet/DisplayPromptAsync, which the host answers. Nothing is drawn.
using System;
using System.Threading.Tasks;
using Prism.Common;
using Xamarin.Forms;

namespace Prism.Services
{
    /// <summary>
    /// Prism's interface also has a cancel-only alert, action sheets built from IActionSheetButton
    /// and prompts with a length limit, keyboard and initial value; this stub has none of these.
    /// </summary>
    public interface IPageDialogService
    {
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] buttons);

        Task<string> DisplayPromptAsync(string title, string message, string accept, string cancel, string placeholder);
    }

    public class PageDialogService : IPageDialogService
    {
        public virtual Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return CurrentPage().DisplayAlert(title, message, acceptButton, cancelButton);
        }

        public virtual Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] buttons)
        {
            return CurrentPage().DisplayActionSheet(title, cancelButton, destroyButton, buttons);
        }

        public virtual Task<string> DisplayPromptAsync(string title, string message, string accept, string cancel, string placeholder)
        {
            return CurrentPage().DisplayPromptAsync(title, message, accept, cancel, placeholder);
        }

        private static Page CurrentPage()
        {
            return PageUtilities.GetCurrentPage() ?? throw new InvalidOperationException("There is no page to show the dialog on.");
        }
    }
}
