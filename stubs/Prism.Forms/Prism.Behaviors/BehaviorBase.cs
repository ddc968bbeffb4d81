// Stand-in for Prism.Behaviors: a behavior base whose BindingContext follows its element, and EventToCommandBehavior,
// which runs a command when the element raises an event. Nothing is drawn.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }
            bindable.BindingContextChanged += OnAssociatedBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnAssociatedBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnAssociatedBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = AssociatedObject.BindingContext;
        }
    }

    public class EventToCommandBehavior : BehaviorBase<BindableObject>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private static readonly MethodInfo HandlerMethod =
            typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo _event;
        private Delegate _handler;

        /// <summary>
        /// EventName is a plain property in this stub, so it cannot be bound; in Prism it is a
        /// bindable property.
        /// </summary>
        public string EventName { get; set; }

        public string EventArgsParameterPath { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            _event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: {bindable.GetType().Name} has no event '{EventName}'.");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, HandlerMethod);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            _event = null;
            _handler = null;
            base.OnDetachingFrom(bindable);
        }

        // The command gets the value at EventArgsParameterPath (e.g. "Item") of the event args, else the args.
        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            // In this stub the command gets only the value at EventArgsParameterPath or the event
            // args themselves; Prism's behavior also has CommandParameter and EventArgsConverter
            // properties, which are used first.
            object parameter = eventArgs;
            if (!string.IsNullOrEmpty(EventArgsParameterPath))
            {
                foreach (var name in EventArgsParameterPath.Split('.'))
                {
                    if (parameter == null)
                    {
                        break;
                    }
                    var property = parameter.GetType().GetRuntimeProperty(name)
                        ?? throw new ArgumentException($"EventToCommandBehavior: {parameter.GetType().Name} has no property '{name}'.");
                    parameter = property.GetValue(parameter);
                }
            }
            var command = Command;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
