// Stand-in for Prism.Navigation: the navigation service contract, parameters, results and lifecycle interfaces.
// Pages are Xamarin.Forms objects only; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Common;

namespace Prism.Navigation
{
    /// <summary>
    /// This stub has only these three calls, unlike Prism's navigation service, which also takes
    /// Uri targets and a GoBackAsync with parameters.
    /// </summary>
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        Task<INavigationResult> GoBackAsync();
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    /// <summary>
    /// This stub has only GetValue, unlike Prism's parameters, which also offer Add, ContainsKey,
    /// TryGetValue and GetValues.
    /// </summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        T GetValue<T>(string key);
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        public NavigationParameters()
        {
        }

        internal NavigationParameters(string query) : base(query)
        {
        }
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IDestructible
    {
        void Destroy();
    }

    internal sealed class NavigationResult : INavigationResult
    {
        internal NavigationResult(Exception exception)
        {
            Exception = exception;
        }

        public bool Success => Exception == null;

        public Exception Exception { get; }
    }
}
