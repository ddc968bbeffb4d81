// Stand-in for Prism.Mvvm.ViewModelLocator: creates a view's view model (registered or by naming convention)
// through the container, with a navigation service bound to the view's page. Nothing is drawn.
using System;
using System.Collections.Generic;
using Prism.Common;
using Prism.Unity;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: OnAutowireViewModelChanged);

        private static readonly Dictionary<Type, Type> Registrations = new Dictionary<Type, Type>();

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        internal static void Register(Type viewType, Type viewModelType) => Registrations[viewType] = viewModelType;

        // Views.XPage -> ViewModels.XPageViewModel (also TabbedPages.*, Dialogs.*), then XViewModel beside the view.
        internal static Type FindViewModelType(Type viewType)
        {
            if (Registrations.TryGetValue(viewType, out var registered))
            {
                return registered;
            }
            // This stub always appends ViewModel and also tries a type beside the view, unlike
            // Prism's default resolver, which appends only Model when the name already ends in
            // View (MainView gives MainViewModel) and has no such fallback.
            var candidates = new[] { viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel", viewType.FullName + "ViewModel" };
            foreach (var name in candidates)
            {
                var type = viewType.Assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue != true)
            {
                return;
            }
            var viewModelType = FindViewModelType(bindable.GetType());
            if (viewModelType == null)
            {
                return;
            }
            var page = bindable as Page ?? PageUtilities.FindPage(bindable as Element) ?? PageUtilities.GetCurrentPage();
            bindable.BindingContext = Application.Current is PrismApplicationBase app && app.Container is UnityContainerExtension container
                ? container.ResolveViewModel(viewModelType, page)
                : Activator.CreateInstance(viewModelType);
        }
    }
}
