// Stand-in for Acr.UserDialogs: alerts and confirmations go through Xamarin.Forms page alerts on the shown page (so the
// host answers them); toasts and loading indicators are printed. Nothing is drawn.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new PageUserDialogs();
    }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);

        Task AlertAsync(string message, string title = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);

        void Toast(string title, TimeSpan? dismissTimer = null);

        IProgressDialog Loading(string title, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);

        void ShowLoading(string title);

        void HideLoading();

        IProgressDialog Progress(ProgressDialogConfig config);
    }

    public interface IProgressDialog : IDisposable
    {
        void Show();
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }

        public string CancelText { get; set; }

        public bool IsDeterministic { get; set; }

        public Action OnCancel { get; set; }
    }

    /// <summary>
    /// Empty in this stub; the library's MaskType has values such as Black, Clear, Gradient and
    /// None.
    /// </summary>
    public enum MaskType
    {
    }

    internal sealed class PageUserDialogs : IUserDialogs
    {
        ProgressDialog loading;

        public void Alert(string message, string title, string okText) => ShowAlert(title, message, okText ?? "OK", null);

        public Task AlertAsync(string message, string title) => ShowAlert(title, message, "OK", null);

        public Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText) =>
            ShowAlert(title, message, okText ?? "OK", cancelText ?? "Cancel");

        public void Toast(string title, TimeSpan? dismissTimer) => Console.WriteLine("[Toast] " + title);

        /// <summary>
        /// The onCancel, cancelText and maskType arguments are ignored here, whereas the library
        /// shows a cancel button when onCancel is given.
        /// </summary>
        public IProgressDialog Loading(string title, Action onCancel, string cancelText, bool show, MaskType? maskType)
        {
            var dialog = new ProgressDialog(title);
            if (show)
            {
                dialog.Show();
            }
            return dialog;
        }

        public void ShowLoading(string title)
        {
            var dialog = new ProgressDialog(title);
            Interlocked.Exchange(ref loading, dialog)?.Dispose();
            dialog.Show();
        }

        public void HideLoading() => Interlocked.Exchange(ref loading, null)?.Dispose();

        /// <summary>
        /// Only Title is used here: IsDeterministic, CancelText and OnCancel are ignored, whereas
        /// the library shows a percentage and a cancel button for them.
        /// </summary>
        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            var dialog = new ProgressDialog(config.Title);
            dialog.Show();
            return dialog;
        }

        // Shows the alert on the main loop and completes when the host answers it; a null cancel gives a one-button alert.
        static Task<bool> ShowAlert(string title, string message, string accept, string cancel)
        {
            var answer = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var page = TopPage();
                    if (cancel == null)
                    {
                        await page.DisplayAlert(title, message, accept);
                        answer.SetResult(true);
                    }
                    else
                    {
                        answer.SetResult(await page.DisplayAlert(title, message, accept, cancel));
                    }
                }
                catch (Exception ex)
                {
                    answer.SetException(ex);
                }
            });
            return answer.Task;
        }

        static Page TopPage()
        {
            var page = Application.Current.MainPage;
            var modals = page.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                page = modals[modals.Count - 1];
            }
            while (true)
            {
                if (page is NavigationPage navigation && navigation.CurrentPage != null)
                {
                    page = navigation.CurrentPage;
                }
                else if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
                {
                    page = tabbed.CurrentPage;
                }
                else
                {
                    return page;
                }
            }
        }
    }

    internal sealed class ProgressDialog : IProgressDialog
    {
        readonly string title;
        int shown;

        public ProgressDialog(string title)
        {
            this.title = title;
        }

        public void Show()
        {
            if (Interlocked.Exchange(ref shown, 1) == 0)
            {
                Console.WriteLine("[Loading] " + title);
            }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref shown, 0) == 1)
            {
                Console.WriteLine("[Loading] hidden");
            }
        }
    }
}
