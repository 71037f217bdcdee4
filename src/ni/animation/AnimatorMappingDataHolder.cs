using Alignments;
using ni.utils.str;

namespace ni.animation
{
	/// <summary>
	/// One entry of Config/meshAnimatorMapping: the composite myName is also saved as
	/// myTargetName in myTargetCategory; a non-empty myHideIntoCategory moves the source into that
	/// category.
	/// </summary>
	public class AnimatorMappingDataHolder
	{
		public readonly Str myName;
		public readonly Str myTargetName;
		public readonly Str myTargetCategory;
		public readonly Str myHideIntoCategory;
		public readonly LookupMap<Str, Str> mySequencesMap;

		public AnimatorMappingDataHolder(Str name, Str targetName, Str targetCategory, Str hideIntoCategory, LookupMap<Str, Str> sequencesMap)
		{
			myName = name;
			myTargetName = targetName;
			myTargetCategory = targetCategory;
			myHideIntoCategory = hideIntoCategory;
			mySequencesMap = sequencesMap;
		}
	}
}
