/*
 * Level object whose editor preparation ignores the given size and prepares its structure from
 * null.
 */
using ni.game.based;
using ni.utils.str;
using ni.utils.math;
using ni.serialization;

namespace egypt
{
	public class EgyptLevelObject: LevelObject
	{
		public EgyptLevelObject ()
		{
		}

		public override void prepareForEditor (int xSize, int ySize)
		{
			prepareStructure ( null );
		}
	}
}
