/*
 * Defines three payload-free events that ScreenController fires and listens for: resolution
 * applied, display size changed and fullscreen toggled.
 */
using ni.events;

namespace ScreenEvents
{
    public class ResolutionChangedEvent : AbstractEvent
    {
        public ResolutionChangedEvent() { }
    }
	public class DisplaySizeChangedEvent : AbstractEvent
    {
        public DisplaySizeChangedEvent() { }
    }
	public class FullScreenChangedEvent : AbstractEvent
    {
        public FullScreenChangedEvent() { }
    }
}
