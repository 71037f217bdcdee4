/*
 * Factory for MainMenuWindow that passes false and true to BaseObjectFabric.
 */
using ni.game.based;

using egypt.logic;

namespace egypt.ui
{
    public class MainMenuWindowFabric : BaseObjectFabric<MainMenuWindow>
    {
		public MainMenuWindowFabric() : base(false, true)
		{

		}
    }
}
