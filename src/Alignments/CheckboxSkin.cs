/*
 * Every call to ParseCheckboxSkin throws with the rejected value in its message, since no value is
 * accepted; Initialize has no effect.
 */
namespace Alignments
{
    public static partial class CheckboxSkin
    {
        public const string CheckboxSkinEnumName = "CheckboxSkinEnum";

        public static bb ParseCheckboxSkin(string value)
        {
            throw new global::App.Cheats.NullArgumentException("wrong enum value: " + value);
        }

        public static void Initialize()
        {
        }
    }
}
