/*
 * Every call to ParseButtonSkin throws with the rejected value in its message, since no value is
 * accepted; Initialize has no effect.
 */
namespace Alignments
{
    public static partial class ButtonSkin
    {
        public const string ButtonSkinEnumName = "ButtonSkinEnum";

        public static ba ParseButtonSkin(string value)
        {
            throw new global::App.Cheats.NullArgumentException("wrong enum value: " + value);
        }

        public static void Initialize()
        {
        }
    }
}
