/*
 * Positions and sizes one alignment holder relative to another, either once or, when isLinked is
 * true, also through a CalcRule that recomputes the value with the same function. Each align
 * method pairs an x part (left, cX, right) with a y part (top, cY, bottom). The matching
 * underscore function computes a coordinate from the relative holder's box, then shifts it by the
 * basis Anchor's corrector, which picks the point of the moved holder that lands on that
 * coordinate. The y axis grows upward: y is an element's top edge, and its bottom is y minus its
 * height.
 */
using App.Cheats;
using ni.utils.calc;
using ni.utils.str;

namespace ni.ui.alignment
{
	public sealed class Anchor
	{
		/// <summary>
		/// Each corrector returns an offset derived from the moved holder's own size; a null
		/// corrector means no shift on that axis.
		/// </summary>
		private Anchor(Anchor.CorrectorDelegate xCorrector, Anchor.CorrectorDelegate yCorrector)
		{
			this.xCorrector = xCorrector;
			this.yCorrector = yCorrector;
		}

		private float getOffsetX(AlignmentHolder alignmentHolder)
		{
			if (this.xCorrector != null)
			{
				return this.xCorrector(alignmentHolder);
			}
			return 0f;
		}

		private float getOffsetY(AlignmentHolder alignmentHolder)
		{
			if (this.yCorrector != null)
			{
				return this.yCorrector(alignmentHolder);
			}
			return 0f;
		}

		/// <summary>
		/// A negative full width moves x left by the width, so the right edge of the moved holder
		/// lands on the computed point.
		/// </summary>
		private static float correctByWidth(AlignmentHolder alignmentHolder)
		{
			return -alignmentHolder.getWidthCalcVar().asFloat();
		}

		private static float correctByHalfWidth(AlignmentHolder alignmentHolder)
		{
			return -alignmentHolder.getWidthCalcVar().asFloat() / 2f;
		}

		/// <summary>
		/// A positive height raises the top edge by the full height, so the bottom edge, at y minus
		/// height, lands on the computed point.
		/// </summary>
		private static float correctByHeight(AlignmentHolder alignmentHolder)
		{
			return alignmentHolder.getHeightCalcVar().asFloat();
		}

		private static float correctByHalfHeight(AlignmentHolder alignmentHolder)
		{
			return alignmentHolder.getHeightCalcVar().asFloat() / 2f;
		}

		/// <summary>
		/// Records the rule on both holders through addAlignmentRule, with what as source and
		/// relative as target. The caller then adds the source values and the calc delegate.
		/// </summary>
		private static CalcRule _createRule(AlignmentHolder what, AlignmentHolder relative, Str name, CalcVarFloat targetVar)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			CalcRule calcRule = new CalcRule(name, targetVar);
			what.addAlignmentRule(relative, calcRule);
			return calcRule;
		}

		private static float _cX(AlignmentHolder what, AlignmentHolder relative, float offsetX, Anchor basis)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			// Centre x of relative: for x 100 and width 50, this gives 100 + 25 = 125, to which
			// the offset and the basis correction are added.
			float num = relative.getWidthCalcVar().asFloat() / 2f;
			float num2 = relative.getAbsoluteX().asFloat() + num;
			return num2 + offsetX + basis.getOffsetX(what);
		}

		private static float _cY(AlignmentHolder what, AlignmentHolder relative, float offsetY, Anchor basis)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			// Centre y lies half the height below the top: for y 200 and height 40, 200 - 20 =
			// 180. With basis CENTER and a moved height of 10, the correction adds 5, giving a top
			// at 185 and a centre at 180.
			float num = -relative.getHeightCalcVar().asFloat() / 2f;
			float num2 = relative.getAbsoluteY().asFloat() + num;
			return num2 + offsetY + basis.getOffsetY(what);
		}

		private static float _left(AlignmentHolder what, AlignmentHolder relative, float offsetX, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			return relative.getAbsoluteX().asFloat() + offsetX + basis.getOffsetX(what);
		}

		private static float _right(AlignmentHolder what, AlignmentHolder relative, float offsetX, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			// Right edge, for example: relative x 100, width 50, offset 0, basis TOP_RIGHT and
			// moved width 20 give 100 + 50 - 20 = 130. The moved holder then spans 130 to 150,
			// flush with relative's right edge.
			return relative.getAbsoluteX().asFloat() + relative.getWidthCalcVar().asFloat() + offsetX + basis.getOffsetX(what);
		}

		private static float _top(AlignmentHolder what, AlignmentHolder relative, float offsetY, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			return relative.getAbsoluteY().asFloat() + offsetY + basis.getOffsetY(what);
		}

		private static float _bottom(AlignmentHolder what, AlignmentHolder relative, float offsetY, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			// The bottom edge is relative's y minus its height, because y marks the top and grows
			// upward.
			return relative.getAbsoluteY().asFloat() - relative.getHeightCalcVar().asFloat() + offsetY + basis.getOffsetY(what);
		}

		private static void cX(AlignmentHolder what, AlignmentHolder relative, float offsetX, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			// The value is set at once, whether or not a rule follows.
			what.getAbsoluteX().setValue(_cX(what, relative, offsetX, basis));
			if (isLinked)
			{
				// The sources are relative's x and width, both read by _cX, plus the moved
				// holder's width, which width-based bases read.
				CalcRule calcRule = _createRule(what, relative, Str.Empty, what.getAbsoluteX());
				calcRule.addSourceValue(relative.getAbsoluteX(), false);
				calcRule.addSourceValue(relative.getWidthCalcVar(), false);
				calcRule.addSourceValue(what.getWidthCalcVar(), false);
				// The closure captures the parameters, so the offset and basis stay as given at
				// link time. Each linked call creates a new rule, so changing them means removing
				// the old rules, e.g. with removeAlignmentRules, and linking again.
				calcRule.delegateCalcFunction = (() => Anchor._cX(what, relative, offsetX, basis));
			}
		}

		private static void cY(AlignmentHolder what, AlignmentHolder relative, float offsetY, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			what.getAbsoluteY().setValue(_cY(what, relative, offsetY, basis));
			if (isLinked)
			{
				CalcRule calcRule = _createRule(what, relative, Str.Empty, what.getAbsoluteY());
				calcRule.addSourceValue(relative.getAbsoluteY(), false);
				calcRule.addSourceValue(relative.getHeightCalcVar(), false);
				calcRule.addSourceValue(what.getHeightCalcVar(), false);
				calcRule.delegateCalcFunction = (() => Anchor._cY(what, relative, offsetY, basis));
			}
		}

		/// <summary>
		/// Here relative's x and the width of `what` used by the basis are listed as sources,
		/// because _left reads no width from relative.
		/// </summary>
		private static void left(AlignmentHolder what, AlignmentHolder relative, float offsetX, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			what.getAbsoluteX().setValue(_left(what, relative, offsetX, basis, isLinked));
			if (isLinked)
			{
				CalcRule calcRule = _createRule(what, relative, Str.Empty, what.getAbsoluteX());
				calcRule.addSourceValue(relative.getAbsoluteX(), false);
				calcRule.addSourceValue(what.getWidthCalcVar(), false);
				calcRule.delegateCalcFunction = (() => Anchor._left(what, relative, offsetX, basis, isLinked));
			}
		}

		private static void right(AlignmentHolder what, AlignmentHolder relative, float offsetX, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			what.getAbsoluteX().setValue(_right(what, relative, offsetX, basis, isLinked));
			if (isLinked)
			{
				// Unlike left, the right edge also depends on relative's width, so that width is
				// listed as a source.
				CalcRule calcRule = _createRule(what, relative, Str.Empty, what.getAbsoluteX());
				calcRule.addSourceValue(relative.getAbsoluteX(), false);
				calcRule.addSourceValue(relative.getWidthCalcVar(), false);
				calcRule.addSourceValue(what.getWidthCalcVar(), false);
				calcRule.delegateCalcFunction = (() => Anchor._right(what, relative, offsetX, basis, isLinked));
			}
		}

		private static void top(AlignmentHolder what, AlignmentHolder relative, float offsetY, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			what.getAbsoluteY().setValue(_top(what, relative, offsetY, basis, isLinked));
			if (isLinked)
			{
				// As in left, only relative's y is read from relative; the moved height is listed
				// for bases that correct by height.
				CalcRule calcRule = _createRule(what, relative, Str.Empty, what.getAbsoluteY());
				calcRule.addSourceValue(relative.getAbsoluteY(), false);
				calcRule.addSourceValue(what.getHeightCalcVar(), false);
				calcRule.delegateCalcFunction = (() => Anchor._top(what, relative, offsetY, basis, isLinked));
			}
		}

		private static void bottom(AlignmentHolder what, AlignmentHolder relative, float offsetY, Anchor basis, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			what.getAbsoluteY().setValue(_bottom(what, relative, offsetY, basis, isLinked));
			if (isLinked)
			{
				CalcRule calcRule = _createRule(what, relative, Str.Empty, what.getAbsoluteY());
				// Both relative's y and its height feed _bottom, and the moved height feeds bases
				// that correct by height.
				calcRule.addSourceValue(relative.getAbsoluteY(), false);
				calcRule.addSourceValue(relative.getHeightCalcVar(), false);
				calcRule.addSourceValue(what.getHeightCalcVar(), false);
				calcRule.delegateCalcFunction = (() => Anchor._bottom(what, relative, offsetY, basis, isLinked));
			}
		}

		public static void alignCenter(AlignmentHolder what, AlignmentHolder relative, float offsetX, float offsetY, Anchor basis, bool isLinked = false)
		{
			// x is handled before y, and each axis gets its own rule, so a linked call adds two
			// rules.
			cX(what, relative, offsetX, basis, isLinked);
			cY(what, relative, offsetY, basis, isLinked);
		}

		public static void sameSizeAs(AlignmentHolder what, AlignmentHolder relative, bool isLinked = false)
		{
			// A linked call adds two rules, one for each dimension.
			Anchor.sameWidthAs(what, relative, isLinked);
			Anchor.sameHeightAs(what, relative, isLinked);
		}

		public static void sameWidthAs(AlignmentHolder what, AlignmentHolder relative, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			what.getWidthCalcVar().setValue(relative.getWidthCalcVar().asFloat());
			if (isLinked)
			{
				CalcRule calcRuleWidth = _createRule(what, relative, Str.Empty, what.getWidthCalcVar());
				calcRuleWidth.addSourceValue(relative.getWidthCalcVar(), false);
				calcRuleWidth.delegateCalcFunction = delegate()
				{
					// The rule's only source is relative's width, so the delegate returns the
					// value at index 0 of the source list.
					return calcRuleWidth.getSourceValues()[0].getValue();
				};
			}
		}

		public static void sameHeightAs(AlignmentHolder what, AlignmentHolder relative, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			what.getHeightCalcVar().setValue(relative.getHeightCalcVar().asFloat());
			if (isLinked)
			{
				CalcRule calcRule = _createRule(what, relative, Str.Empty, what.getHeightCalcVar());
				calcRule.addSourceValue(relative.getHeightCalcVar(), false);
				calcRule.delegateCalcFunction = delegate()
				{
					return calcRule.getSourceValues()[0].getValue();
				};
			}
		}

		public static void samePosAs(AlignmentHolder what, AlignmentHolder relative, bool isLinked = false)
		{
			if (what == relative)
			{
				throw new NullArgumentException("what == relative");
			}
			// Copies only the top-left point, ignoring the basis and offsets; the size is left as
			// it is.
			what.getAbsoluteX().setValue(relative.getAbsoluteX().asFloat());
			what.getAbsoluteY().setValue(relative.getAbsoluteY().asFloat());
			if (isLinked)
			{
				CalcRule calcRuleX = _createRule(what, relative, Str.Empty, what.getAbsoluteX());
				calcRuleX.addSourceValue(relative.getAbsoluteX(), false);
				calcRuleX.delegateCalcFunction = delegate()
				{
					return calcRuleX.getSourceValues()[0].getValue();
				};
				CalcRule calcRuleY = _createRule(what, relative, Str.Empty, what.getAbsoluteY());
				calcRuleY.addSourceValue(relative.getAbsoluteY(), false);
				calcRuleY.delegateCalcFunction = delegate()
				{
					return calcRuleY.getSourceValues()[0].getValue();
				};
			}
		}

		public static void alignLeftTop(AlignmentHolder what, AlignmentHolder relative, float offsetX, float offsetY, Anchor basis, bool isLinked = false)
		{
			// With basis TOP_LEFT, this places what's top-left corner on relative's top-left
			// corner plus the offsets; other bases move a different point of what there.
			left(what, relative, offsetX, basis, isLinked);
			top(what, relative, offsetY, basis, isLinked);
		}

		public static void alignRightTop(AlignmentHolder what, AlignmentHolder relative, float offsetX, float offsetY, Anchor basis, bool isLinked = false)
		{
			right(what, relative, offsetX, basis, isLinked);
			top(what, relative, offsetY, basis, isLinked);
		}

		public static void alignLeftBottom(AlignmentHolder what, AlignmentHolder relative, float offsetX, float offsetY, Anchor basis, bool isLinked = false)
		{
			left(what, relative, offsetX, basis, isLinked);
			// With basis BOTTOM_LEFT, what's bottom edge sits on relative's bottom edge, since the
			// height correction cancels the height that bottom subtracts.
			Anchor.bottom(what, relative, offsetY, basis, isLinked);
		}

		public static void alignRightBottom(AlignmentHolder what, AlignmentHolder relative, float offsetX, float offsetY, Anchor basis, bool isLinked = false)
		{
			right(what, relative, offsetX, basis, isLinked);
			Anchor.bottom(what, relative, offsetY, basis, isLinked);
		}

		public static void alignCenterTop(AlignmentHolder what, AlignmentHolder relative, float offsetX, float offsetY, Anchor basis, bool isLinked = false)
		{
			cX(what, relative, offsetX, basis, isLinked);
			top(what, relative, offsetY, basis, isLinked);
		}

		public static void alignCenterBottom(AlignmentHolder what, AlignmentHolder relative, float offsetX, float offsetY, Anchor basis, bool isLinked = false)
		{
			cX(what, relative, offsetX, basis, isLinked);
			Anchor.bottom(what, relative, offsetY, basis, isLinked);
		}

		public static void alignLeftCenter(AlignmentHolder what, AlignmentHolder relative, float offsetX, float offsetY, Anchor basis, bool isLinked = false)
		{
			left(what, relative, offsetX, basis, isLinked);
			cY(what, relative, offsetY, basis, isLinked);
		}

		public static void alignRightCenter(AlignmentHolder what, AlignmentHolder relative, float offsetX, float offsetY, Anchor basis, bool isLinked = false)
		{
			right(what, relative, offsetX, basis, isLinked);
			cY(what, relative, offsetY, basis, isLinked);
		}

		/// <summary>
		/// Each constant pairs an x corrector with a y corrector. TOP shifts x by half the width,
		/// so what's top-centre point is placed.
		/// </summary>
		public static readonly Anchor TOP = new Anchor(correctByHalfWidth, null);

		public static readonly Anchor TOP_RIGHT = new Anchor(correctByWidth, null);

		public static readonly Anchor RIGHT = new Anchor(correctByWidth, correctByHalfHeight);

		public static readonly Anchor BOTTOM_RIGHT = new Anchor(correctByWidth, correctByHeight);

		public static readonly Anchor BOTTOM = new Anchor(correctByHalfWidth, correctByHeight);

		/// <summary>
		/// BOTTOM_LEFT leaves x alone and raises y by the height, which places the bottom-left
		/// corner.
		/// </summary>
		public static readonly Anchor BOTTOM_LEFT = new Anchor(null, correctByHeight);

		public static readonly Anchor LEFT = new Anchor(null, correctByHalfHeight);

		/// <summary>
		/// TOP_LEFT applies no correction, so the point placed is the holder's own x and y, its
		/// top-left corner.
		/// </summary>
		public static readonly Anchor TOP_LEFT = new Anchor(null, null);

		/// <summary>
		/// CENTER shifts x left by half the width and raises y by half the height, which places the
		/// moved holder's centre.
		/// </summary>
		public static readonly Anchor CENTER = new Anchor(correctByHalfWidth, correctByHalfHeight);

		private readonly Anchor.CorrectorDelegate xCorrector;

		private readonly Anchor.CorrectorDelegate yCorrector;

		/// <summary>
		/// Takes the moved holder, not the relative one, so corrections depend only on the size of
		/// the element being placed.
		/// </summary>
		private delegate float CorrectorDelegate(AlignmentHolder alignmentHolder);
	}
}
