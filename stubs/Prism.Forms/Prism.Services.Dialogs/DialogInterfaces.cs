// Stand-in for Prism.Services.Dialogs: the dialog service contract, parameters and results.
// Dialogs are Xamarin.Forms views laid over the current page; nothing is drawn.
using System;
using System.Collections.Generic;
using Prism.Common;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static void ShowDialog(this IDialogService dialogService, string name) => dialogService.ShowDialog(name, null, null);

        public static void ShowDialog(this IDialogService dialogService, string name, Action<IDialogResult> callback) => dialogService.ShowDialog(name, null, callback);
    }

    public interface IDialogAware
    {
        event Action<IDialogParameters> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    /// <summary>
    /// This stub has only GetValue, unlike Prism's dialog parameters, which also offer Add,
    /// ContainsKey, TryGetValue and GetValues.
    /// </summary>
    public interface IDialogParameters : IEnumerable<KeyValuePair<string, object>>
    {
        T GetValue<T>(string key);
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        Exception Exception { get; }
    }

    internal sealed class DialogResult : IDialogResult
    {
        internal DialogResult(IDialogParameters parameters, Exception exception)
        {
            Parameters = parameters ?? new DialogParameters();
            Exception = exception;
        }

        public IDialogParameters Parameters { get; }

        public Exception Exception { get; }
    }
}
