// Stand-in for Prism's dialog service: shows a registered dialog view (with its IDialogAware view model) as an overlay
// in the current ContentPage's Content and removes it when the view model asks to close. Nothing is drawn.
using System;
using Prism.Common;
using Prism.Mvvm;
using Prism.Unity;
using Xamarin.Forms;

namespace Prism.Services.Dialogs
{
    internal sealed class DialogService : IDialogService
    {
        private readonly UnityContainerExtension _container;

        internal DialogService(UnityContainerExtension container)
        {
            _container = container;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            IDialogAware dialogAware = null;
            Action<IDialogParameters> requestClose = null;
            try
            {
                var page = PageUtilities.GetCurrentPage() as ContentPage
                    ?? throw new InvalidOperationException($"Dialog '{name}' needs a ContentPage on top; there is {PageUtilities.GetCurrentPage()?.GetType().Name ?? "none"}.");
                var view = _container.CreateDialogView(name);
                if (ViewModelLocator.GetAutowireViewModel(view) == null)
                {
                    ViewModelLocator.SetAutowireViewModel(view, true);
                }
                dialogAware = view.BindingContext as IDialogAware
                    ?? throw new InvalidOperationException($"Dialog '{name}' ({view.GetType().Name}) has no view model implementing IDialogAware.");

                Grid overlay = null;
                bool closed = false;
                var aware = dialogAware;
                requestClose = result =>
                {
                    if (closed || !aware.CanCloseDialog())
                    {
                        return;
                    }
                    closed = true;
                    aware.RequestClose -= requestClose;
                    if (overlay != null)
                    {
                        RemoveOverlay(overlay);
                    }
                    aware.OnDialogClosed();
                    callback?.Invoke(new DialogResult(result, null));
                };
                dialogAware.RequestClose += requestClose;
                dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
                if (!closed)
                {
                    overlay = AddOverlay(page, view);
                }
            }
            catch (Exception ex)
            {
                if (dialogAware != null)
                {
                    dialogAware.RequestClose -= requestClose;
                }
                Console.Error.WriteLine($"Prism ShowDialog(\"{name}\") failed: {ex}");
                callback?.Invoke(new DialogResult(null, ex));
            }
        }

        // The page's content, a mask over it and the dialog, in one grid that takes the content's place.
        private static Grid AddOverlay(ContentPage page, View dialog)
        {
            var content = page.Content;
            var overlay = new Grid();
            page.Content = overlay;
            if (content != null)
            {
                overlay.Children.Add(content);
            }
            // The mask here is fixed at half-opaque black, and this stub does not read Prism's
            // DialogLayout attached properties such as UseMask, MaskColor and
            // CloseOnBackgroundTapped.
            overlay.Children.Add(new BoxView { Color = Color.Black, Opacity = 0.5 });
            overlay.Children.Add(dialog);
            return overlay;
        }

        // Puts the covered content back where the overlay is, even when a later dialog's overlay now holds it.
        private static void RemoveOverlay(Grid overlay)
        {
            var content = overlay.Children.Count == 3 ? overlay.Children[0] : null;
            overlay.Children.Clear();
            if (overlay.Parent is ContentPage page)
            {
                page.Content = content;
            }
            else if (overlay.Parent is Grid outer)
            {
                int index = outer.Children.IndexOf(overlay);
                outer.Children.RemoveAt(index);
                if (content != null)
                {
                    outer.Children.Insert(index, content);
                }
            }
        }
    }
}
