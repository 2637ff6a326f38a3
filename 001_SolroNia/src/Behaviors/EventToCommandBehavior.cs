/*
 * Forwards an event of the attached view, chosen by name when the behavior is attached, to an
 * ICommand. OnAttachedTo finds the event by reflection, builds a delegate of that event's own
 * handler type over the private OnEvent, and subscribes it. OnDetachingFrom removes that same
 * delegate. The behavior copies the view's BindingContext and follows its changes, so Command and
 * CommandParameter bindings resolve against the view's data.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace SolroNia.Behaviors
{
    /// <summary>
    /// Runs Command when the named event of the attached view fires, with CommandParameter when
    /// it is set, else with the event's arguments. Bindings resolve against the view's context.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        private View _view;
        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            // EventName is read only here, so changing it after attaching has no effect; an
            // unknown name leaves _eventInfo null and nothing is subscribed.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            if (_eventInfo != null)
            {
                MethodInfo onEvent = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
                // AddEventHandler needs a delegate of the event's exact handler type, so OnEvent's
                // general (object, object) signature is bound to that type here.
                _handler = onEvent.CreateDelegate(_eventInfo.EventHandlerType, this);
                _eventInfo.AddEventHandler(bindable, _handler);
            }
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The delegate stored at attach is removed so the same instance unsubscribes; the null
            // check covers an event that was never found.
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            // Re-copied on every change, so bindings on Command follow a view model swapped in
            // after attaching.
            BindingContext = _view.BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // A set CommandParameter takes precedence; otherwise the event's own arguments reach
            // the command, e.g. a tap's event args.
            object parameter = CommandParameter ?? eventArgs;
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
