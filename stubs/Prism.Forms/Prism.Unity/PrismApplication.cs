// Stand-in for Prism.Unity.Forms: PrismApplication on the Unity container (NuGet Unity) and the registry behind it.
// Pages are created as plain Xamarin.Forms objects; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer)
            : base(initializer, new UnityContainerExtension())
        {
        }
    }

    internal sealed class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();
        private readonly Dictionary<string, Type> _dialogs = new Dictionary<string, Type>();

        internal IUnityContainer Instance { get; } = new UnityContainer();

        public void Register<TFrom, TTo>() where TTo : TFrom => Instance.RegisterType<TFrom, TTo>();

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => Instance.RegisterSingleton<TFrom, TTo>();

        public void RegisterInstance<T>(T instance) => Instance.RegisterInstance(instance);

        public void RegisterForNavigation<TView>(string name = null) where TView : Page
        {
            _pages[name ?? typeof(TView).Name] = typeof(TView);
        }

        public void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page
        {
            RegisterForNavigation<TView>(name);
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        }

        public void RegisterDialog<TView>(string name = null) where TView : View
        {
            _dialogs[name ?? typeof(TView).Name] = typeof(TView);
        }

        public void RegisterDialog<TView, TViewModel>(string name = null) where TView : View where TViewModel : IDialogAware
        {
            RegisterDialog<TView>(name);
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        }

        public T Resolve<T>() => Instance.Resolve<T>();

        public object Resolve(Type type) => Instance.Resolve(type);

        // Without a page the service works on the current top page (the app-level service).
        internal void RegisterNavigationService()
        {
            Instance.RegisterFactory<INavigationService>(_ => new PageNavigationService(this, null));
        }

        internal object ResolveViewModel(Type viewModelType, Page page)
        {
            return Instance.Resolve(viewModelType, new DependencyOverride<INavigationService>(new PageNavigationService(this, page)));
        }

        internal Page CreatePage(string name)
        {
            if (!_pages.TryGetValue(name, out var type))
            {
                throw new KeyNotFoundException($"No page is registered for navigation with the name '{name}'.");
            }
            return (Page)Create(type);
        }

        internal View CreateDialogView(string name)
        {
            if (!_dialogs.TryGetValue(name, out var type))
            {
                throw new KeyNotFoundException($"No dialog is registered with the name '{name}'.");
            }
            return (View)Create(type);
        }

        // A parameterless constructor is used when there is one (NavigationPage also has a Page one).
        private object Create(Type type)
        {
            // Prism resolves every page through the container, where Unity picks the constructor
            // with the most parameters; in this stub a parameterless constructor wins, so that
            // page gets no injection.
            if (type.GetConstructor(Type.EmptyTypes) == null)
            {
                return Instance.Resolve(type);
            }
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
