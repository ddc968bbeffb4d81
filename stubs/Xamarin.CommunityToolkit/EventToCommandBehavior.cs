// Stand-in for Xamarin.CommunityToolkit's EventToCommandBehavior and ItemTappedEventArgsConverter:
// runs Command when the named event of the attached element fires. Nothing is drawn.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private static readonly MethodInfo HandlerMethod = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));

        private VisualElement element;
        private EventInfo eventInfo;
        private Delegate handler;

        public string EventName { get; set; }

        public IValueConverter EventArgsConverter { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            element = bindable;
            // A behavior is not in the visual tree: it follows the element's BindingContext.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
            handler = HandlerMethod.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            eventInfo?.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            element = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = element?.BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // The toolkit's behavior also has a CommandParameter that is passed instead when set;
            // this stub has none, so the command always gets the converted event args, or the raw
            // args when there is no converter or it gives null.
            object parameter = EventArgsConverter?.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture) ?? eventArgs;
            if (Command?.CanExecute(parameter) == true)
            {
                Command.Execute(parameter);
            }
        }
    }
}

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>Turns ItemTappedEventArgs into the tapped item.</summary>
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
