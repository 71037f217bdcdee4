/*
 * Window event carrying a target, an event type, a through flag and a dispatcher callback. The
 * constructor is private, so instances come only from btnClick and fireEvent. Both fire on the
 * same static router that listen registers callbacks with. dispatch simply invokes the stored
 * callback.
 */
using ni.events;
using ni.game.based;
using App.Jobs;

namespace ni.ui{
    public class WindowEvent : AbstractEvent {
        /// <summary>
        /// Static readonly, so it captures GameContext.Events once, when the type is initialized.
        /// </summary>
        private static readonly EventRouter staticEventRouter = GameContext.Events;

        private readonly WindowEventType EventType;
        private readonly Dispatcher myDispatcher;
        public readonly object Target;
        /// <summary>
        /// When true, WindowsLayer.dispatchEvent hands the event to the topmost entry whatever its
        /// state.
        /// </summary>
        public readonly bool myIsThrough;

        public delegate void Dispatcher();

        private WindowEvent(object target, WindowEventType eventType, Dispatcher dispatcher, bool isThrough = false) {
            Target = target;
            EventType = eventType;
            myDispatcher = dispatcher;
            myIsThrough = isThrough;
        }

        public void dispatch() {
            myDispatcher();
        }

        public static void listen(EventCallback<WindowEvent> callback) {
            staticEventRouter.registerListener(callback);
        }

        public static void btnClick(BaseObject target, Dispatcher dispatcher) {
            // Shortcut for fireEvent with BTN_CLICK and isThrough false.
            staticEventRouter.fireEvent(new WindowEvent(target, WindowEventType.BTN_CLICK, dispatcher));
        }

        public static void fireEvent(BaseObject target, WindowEventType eventType, Dispatcher dispatcher, bool isThrough = false) {
            staticEventRouter.fireEvent(new WindowEvent(target, eventType, dispatcher, isThrough));
        }

        public override string ToString() {
          return string.Empty + "" + Target + " - " + EventType;
        }
    } 

}
