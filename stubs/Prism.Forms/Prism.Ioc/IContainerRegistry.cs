// Stand-in for Prism.Ioc: the registration and resolution interfaces the app and the host use.
// Implemented over the Unity container; no platform is involved.
using System;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        void RegisterInstance<T>(T instance);

        void RegisterForNavigation<TView>(string name = null) where TView : Page;

        void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page;

        void RegisterDialog<TView>(string name = null) where TView : View;

        void RegisterDialog<TView, TViewModel>(string name = null) where TView : View where TViewModel : IDialogAware;
    }

    public interface IContainerProvider
    {
        T Resolve<T>();

        object Resolve(Type type);
    }
}
