/*
 * Carries the menu button whose hover state changed, and whether the pointer entered or left;
 * MenuButtonComponent fires it from its hover delegates.
 */
using ni.events;

namespace egypt.ui
{
    public class MenuButtonHoverEvent : AbstractEvent
    {
        public MenuButtonComponent menuButton;
        public bool hasHover;

        public MenuButtonHoverEvent(MenuButtonComponent menuButtonComponent, bool isHovered) : base()
        {
            menuButton = menuButtonComponent;
            hasHover = isHovered;
        }
    }
}
