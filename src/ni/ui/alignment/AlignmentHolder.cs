/*
 * Holds an element's x, y, width and height as calculation variables, and records the rules that
 * tie this element's layout to other holders. Each link is stored in the lists of both holders it
 * joins, so either side can find and remove it. Removing a link takes it out of both lists and
 * calls removeRule on its rule. The link list is created on first use.
 */
using System.Collections.Generic;
using ni.utils.calc;
using ni.utils.str;

namespace ni.ui.alignment
{
	public class AlignmentHolder
	{
		private List<RuleLink> myAlignmentLinks;

		private readonly CalcVarFloat myCalcVarX = new CalcVarFloat(str_x, 0f, 0f, string.Empty);

		private readonly CalcVarFloat myCalcVarY = new CalcVarFloat(str_y, 0f, 0f, string.Empty);

		private readonly CalcVarFloat myCalcVarHeight = new CalcVarFloat(str_height, 0f, 0f, string.Empty);

		private readonly CalcVarFloat myCalcVarWidth = new CalcVarFloat(str_width, 0f, 0f, string.Empty);

		public void addAlignmentRule(AlignmentHolder linkedObject, CalcRule rule)
		{
			RuleLink ruleLink = new RuleLink();
			ruleLink.myCalcRule = rule;
			ruleLink.source = this;
			ruleLink.target = linkedObject;
			_addAlignmentRule(ruleLink);
			// The same link object goes into both lists; the remove methods find it by reference
			// on each side.
			linkedObject._addAlignmentRule(ruleLink);
		}

		public void removeAlignmentRules(AlignmentHolder linkedObject)
		{
			List<RuleLink> alignmentLinks = getAlignmentLinks();
			// Iterates backwards because _removeAlignmentRule shrinks this same list inside the
			// loop.
			for (int i = alignmentLinks.Count - 1; i >= 0; i--)
			{
				RuleLink ruleLink = alignmentLinks[i];
				if (ruleLink.source == linkedObject || ruleLink.target == linkedObject)
				{
					_removeAlignmentRule(ruleLink);
					linkedObject._removeAlignmentRule(ruleLink);
					ruleLink.myCalcRule.removeRule();
				}
			}
		}

		public void removeAlignmentRule(CalcRule rule)
		{
			List<RuleLink> alignmentLinks = getAlignmentLinks();
			for (int i = alignmentLinks.Count - 1; i >= 0; i--)
			{
				RuleLink ruleLink = alignmentLinks[i];
				if (ruleLink.myCalcRule == rule)
				{
					// The link was found in this list, so this holder is its source or its target;
					// removing it from both sides therefore covers this list too.
					ruleLink.source._removeAlignmentRule(ruleLink);
					ruleLink.target._removeAlignmentRule(ruleLink);
					ruleLink.myCalcRule.removeRule();
				}
			}
		}

		public bool hasAlignmentRule(AlignmentHolder linkedObject)
		{
			List<RuleLink> alignmentLinks = getAlignmentLinks();
			for (int i = 0; i < alignmentLinks.Count; i++)
			{
				RuleLink ruleLink = alignmentLinks[i];
				if (ruleLink.source == linkedObject || ruleLink.target == linkedObject)
				{
					return true;
				}
			}
			return false;
		}

		public void removeAlignmentRules()
		{
			List<RuleLink> alignmentLinks = getAlignmentLinks();
			// Forward iteration works here because the loop changes only the other holder's list,
			// and this list is cleared in one step afterwards.
			for (int i = 0; i < alignmentLinks.Count; i++)
			{
				RuleLink ruleLink = alignmentLinks[i];
				ruleLink.myCalcRule.removeRule();
				if (ruleLink.source == this)
				{
					ruleLink.target._removeAlignmentRule(ruleLink);
				}
				else
				{
					ruleLink.source._removeAlignmentRule(ruleLink);
				}
			}
			alignmentLinks.Clear();
		}

		public CalcVarFloat getWidthCalcVar()
		{
			return myCalcVarWidth;
		}

		public CalcVarFloat getHeightCalcVar()
		{
			return myCalcVarHeight;
		}

		public CalcVarFloat getAbsoluteX()
		{
			return myCalcVarX;
		}

		public CalcVarFloat getAbsoluteY()
		{
			return myCalcVarY;
		}

		private List<RuleLink> getAlignmentLinks()
		{
			if (myAlignmentLinks == null)
			{
				myAlignmentLinks = new List<RuleLink>();
			}
			return myAlignmentLinks;
		}

		private void _addAlignmentRule(RuleLink link)
		{
			List<RuleLink> alignmentLinks = getAlignmentLinks();
			alignmentLinks.Add(link);
		}

		private void _removeAlignmentRule(RuleLink link)
		{
			List<RuleLink> alignmentLinks = getAlignmentLinks();
			alignmentLinks.Remove(link);
		}

		private static readonly Str str_x = Str.create("x");

		private static readonly Str str_y = Str.create("y");

		private static readonly Str str_width = Str.create("width");

		private static readonly Str str_height = Str.create("height");

		/// <summary>
		/// One link between two holders: source is the holder addAlignmentRule was called on, and
		/// target is the holder passed to it.
		/// </summary>
		private class RuleLink
		{
			public AlignmentHolder source;

			public AlignmentHolder target;

			public CalcRule myCalcRule;
		}
	}
}
