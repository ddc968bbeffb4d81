// Stand-in for Prism's application base (Prism.Forms): sets up the container and the app-level navigation service.
// No platform is involved; the host supplies platform services through IPlatformInitializer.
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Prism.Unity;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        /// <summary>
        /// This stub registers only navigation and the two dialog services, unlike Prism, which
        /// also registers the event aggregator, device service and others.
        /// </summary>
        private protected PrismApplicationBase(IPlatformInitializer initializer, UnityContainerExtension container)
        {
            Container = container;
            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterInstance<IContainerRegistry>(container);
            container.RegisterNavigationService();
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            container.RegisterInstance<IDialogService>(new DialogService(container));
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = container.Resolve<INavigationService>();
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
