/*
 * Maps text names to the nested FontStyle enum and registers the same names with GameContext.
 * ParseFontStyle compares its input against each name in turn and returns the member with that
 * spelling, or throws NullArgumentException when nothing matches. RegisterFontStyles passes every
 * name, written as a string literal, to GameContext.AddKeyedValue under the FontStyleEnumName key.
 * The parser, the registration list and the enum carry the same 131 names in the same order.
 * Nothing derives one list from another, so adding, renaming or removing a style means editing all
 * three by hand.
 */
using UnityEngine;
using App.Cheats;
using App.Jobs;

namespace Alignments
{
	/// <summary>
	/// Static class with no state besides the constant, so both methods can be called at any time
	/// and in any order. Inside this class the simple name FontStyle resolves to the nested enum,
	/// not to UnityEngine.FontStyle from the using directive, because C# looks up nested type names
	/// before imported namespaces. Outside the class, this enum is written FontStyles.FontStyle.
	/// </summary>
	public static class FontStyles
	{
		/// <summary>
		/// Linear lookup. String == compares content ordinally and case-sensitively, and the method
		/// returns on the first equal literal. Input is not trimmed or case-folded, so "system" or
		/// " System" fall through to the throw, and a null aa equals no literal and reaches it too.
		/// Each literal returns the member of identical spelling, so
		/// ParseFontStyle(style.ToString()) gives back style for every member.
		/// </summary>
		public static FontStyle ParseFontStyle(string aa)
		{
			
			// Position 0. "System" returns FontStyle.System, whose numeric value is 0 because the
			// enum sets no explicit values.
			if (aa == "System")
			{
				return FontStyle.System;
			}
			if (aa == "ButtonFont")
			{
				return FontStyle.ButtonFont;
			}
			// Position 2. This name and the one tested next differ only in the trailing number, 22
			// against 18. Because == compares whole strings, swapping the order of these two tests
			// would not change which member either input returns.
			if (aa == "SegoeuibBoldDarkRed22")
			{
				return FontStyle.SegoeuibBoldDarkRed22;
			}
			if (aa == "SegoeuibBoldDarkRed18")
			{
				return FontStyle.SegoeuibBoldDarkRed18;
			}
			if (aa == "SeguisbiItalicDarkRed16")
			{
				return FontStyle.SeguisbiItalicDarkRed16;
			}
			if (aa == "SeguisbiBoldYellow30_OutlineGreen")
			{
				return FontStyle.SeguisbiBoldYellow30_OutlineGreen;
			}
			if (aa == "SegoeuibBoldLightYellow20")
			{
				return FontStyle.SegoeuibBoldLightYellow20;
			}
			if (aa == "SegoeuibBoldDarkRed20")
			{
				return FontStyle.SegoeuibBoldDarkRed20;
			}
			if (aa == "SeguisbNormalDarkRed24")
			{
				return FontStyle.SeguisbNormalDarkRed24;
			}
			if (aa == "SeguisbNormalPink24")
			{
				return FontStyle.SeguisbNormalPink24;
			}
			if (aa == "SeguisbNormalDarkRed36")
			{
				return FontStyle.SeguisbNormalDarkRed36;
			}
			if (aa == "SeguisbNormalDarkRed20")
			{
				return FontStyle.SeguisbNormalDarkRed20;
			}
			if (aa == "SegoeuiNormalDarkRed24")
			{
				return FontStyle.SegoeuiNormalDarkRed24;
			}
			// Position 13 starts the first run of Brushtype-prefixed names. The literals are
			// neither alphabetical nor grouped strictly by prefix, so a name's place is set by the
			// enum declaration and not by its spelling.
			if (aa == "BrushtypeSemiboldNormalLightBrown24")
			{
				return FontStyle.BrushtypeSemiboldNormalLightBrown24;
			}
			if (aa == "BrushtypeSemiboldNormalDarkBrown24")
			{
				return FontStyle.BrushtypeSemiboldNormalDarkBrown24;
			}
			if (aa == "BrushtypeSemiboldNormalBrown19")
			{
				return FontStyle.BrushtypeSemiboldNormalBrown19;
			}
			if (aa == "BrushtypeSemiboldNormalGreen19")
			{
				return FontStyle.BrushtypeSemiboldNormalGreen19;
			}
			if (aa == "BrushtypeSemiboldNormalGray21_UnderlayBlack")
			{
				return FontStyle.BrushtypeSemiboldNormalGray21_UnderlayBlack;
			}
			if (aa == "BrushtypeSemiboldBoldYellow21_UnderlayDarkRed")
			{
				return FontStyle.BrushtypeSemiboldBoldYellow21_UnderlayDarkRed;
			}
			if (aa == "BrushtypeSemiboldBoldGreen21_UnderlayDarkRed")
			{
				return FontStyle.BrushtypeSemiboldBoldGreen21_UnderlayDarkRed;
			}
			if (aa == "BrushtypeSemiboldNormalWhite22_UnderlayDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite22_UnderlayDarkBlue;
			}
			if (aa == "BrushtypeSemiboldBoldYellow22_UnderlayDarkRed")
			{
				return FontStyle.BrushtypeSemiboldBoldYellow22_UnderlayDarkRed;
			}
			// Position 22. This literal ends in a bare "_Underlay" with nothing after it, unlike
			// its neighbours. Only that exact spelling matches; any longer or differently suffixed
			// variant of this name falls through to the throw.
			if (aa == "BrushtypeSemiboldNormalYellow22_Underlay")
			{
				return FontStyle.BrushtypeSemiboldNormalYellow22_Underlay;
			}
			if (aa == "BrushtypeSemiboldNormalYellow25_UnderlayBrown")
			{
				return FontStyle.BrushtypeSemiboldNormalYellow25_UnderlayBrown;
			}
			if (aa == "BrushtypeSemiboldNormalBlue25")
			{
				return FontStyle.BrushtypeSemiboldNormalBlue25;
			}
			if (aa == "BrushtypeSemiboldNormalDarkRed25_WithLineSpacing")
			{
				return FontStyle.BrushtypeSemiboldNormalDarkRed25_WithLineSpacing;
			}
			if (aa == "BrushtypeSemiboldNormalYellow25_UnderlayBlack")
			{
				return FontStyle.BrushtypeSemiboldNormalYellow25_UnderlayBlack;
			}
			if (aa == "BrushtypeSemiboldNormalYellow26_UnderlayBlack")
			{
				return FontStyle.BrushtypeSemiboldNormalYellow26_UnderlayBlack;
			}
			if (aa == "BrushtypeSemiboldBoldRed28")
			{
				return FontStyle.BrushtypeSemiboldBoldRed28;
			}
			if (aa == "BrushtypeSemiboldNormalBrown28")
			{
				return FontStyle.BrushtypeSemiboldNormalBrown28;
			}
			if (aa == "BrushtypeSemiboldBoldDarkRed28")
			{
				return FontStyle.BrushtypeSemiboldBoldDarkRed28;
			}
			if (aa == "BrushtypeSemiboldBoldPink28")
			{
				return FontStyle.BrushtypeSemiboldBoldPink28;
			}
			if (aa == "BrushtypeSemiboldNormalLightGreen28_UnderlayDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalLightGreen28_UnderlayDarkBlue;
			}
			// Position 33, enum value 33. The suffix is "_Brown" rather than an "_Underlay…" or
			// "_Outline…" form. The parser never splits names into parts, so irregular suffixes
			// like this need no special handling.
			if (aa == "BrushtypeSemiboldNormalWhite28_Brown")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite28_Brown;
			}
			if (aa == "BrushtypeSemiboldNormalWhite28_UnderlayDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite28_UnderlayDarkBlue;
			}
			if (aa == "BrushtypeSemiboldNormalWhite28_UnderlayBlack")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite28_UnderlayBlack;
			}
			if (aa == "BrushtypeSemiboldBoldDarkGreen31_WithCharSpacing")
			{
				return FontStyle.BrushtypeSemiboldBoldDarkGreen31_WithCharSpacing;
			}
			if (aa == "BrushtypeSemiboldBoldYellow31_OutlineDarkRed")
			{
				return FontStyle.BrushtypeSemiboldBoldYellow31_OutlineDarkRed;
			}
			if (aa == "BrushtypeSemiboldNormalBrown32")
			{
				return FontStyle.BrushtypeSemiboldNormalBrown32;
			}
			// Position 39. "BrushtypeSemiboldNormalBrown32", tested one step earlier, is a prefix
			// of this literal. Whole-string equality keeps the shorter test from capturing this
			// input, so only a string that includes "_WithLineSpacing" reaches this return.
			if (aa == "BrushtypeSemiboldNormalBrown32_WithLineSpacing")
			{
				return FontStyle.BrushtypeSemiboldNormalBrown32_WithLineSpacing;
			}
			if (aa == "BrushtypeSemiboldBoldYellow35_OutlineDarkRed")
			{
				return FontStyle.BrushtypeSemiboldBoldYellow35_OutlineDarkRed;
			}
			if (aa == "BrushtypeSemiboldNormalBrown36_WithLineSpacing")
			{
				return FontStyle.BrushtypeSemiboldNormalBrown36_WithLineSpacing;
			}
			if (aa == "BrushtypeSemiboldNormalBlue38_OutlineDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalBlue38_OutlineDarkBlue;
			}
			if (aa == "BrushtypeSemiboldNormalYellow38_OutlineDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalYellow38_OutlineDarkBlue;
			}
			if (aa == "BrushtypeSemiboldBoldRed40")
			{
				return FontStyle.BrushtypeSemiboldBoldRed40;
			}
			// Position 45 starts a second run of Segoeuib names after the first Brushtype block.
			// Splitting a prefix across the list affects only how many comparisons run, not which
			// member is returned.
			if (aa == "SegoeuibNormalWhite14")
			{
				return FontStyle.SegoeuibNormalWhite14;
			}
			if (aa == "SegoeuibNormalLightBrown15_WithCharSpacing")
			{
				return FontStyle.SegoeuibNormalLightBrown15_WithCharSpacing;
			}
			if (aa == "SegoeuibNormalYellow19_UnderlayDarkBrown")
			{
				return FontStyle.SegoeuibNormalYellow19_UnderlayDarkBrown;
			}
			if (aa == "SegoeuibNormalBrown19_OutlineYellow")
			{
				return FontStyle.SegoeuibNormalBrown19_OutlineYellow;
			}
			if (aa == "SegoeuibNormalBlack19_OutlineWhite")
			{
				return FontStyle.SegoeuibNormalBlack19_OutlineWhite;
			}
			if (aa == "SegoeuibBoldGray19_OutlineWhite")
			{
				return FontStyle.SegoeuibBoldGray19_OutlineWhite;
			}
			if (aa == "SegoeuibBoldDarkRed19_OutlineWhite")
			{
				return FontStyle.SegoeuibBoldDarkRed19_OutlineWhite;
			}
			if (aa == "SegoeuibNormalLightYellow21_UnderlayBrown")
			{
				return FontStyle.SegoeuibNormalLightYellow21_UnderlayBrown;
			}
			if (aa == "SegoeuibNormalLightYellow22_UnderlayBrown")
			{
				return FontStyle.SegoeuibNormalLightYellow22_UnderlayBrown;
			}
			if (aa == "SegoeuibNormalYellow24_UnderlayBrown")
			{
				return FontStyle.SegoeuibNormalYellow24_UnderlayBrown;
			}
			if (aa == "SegoeuibNormalYellow27_UnderlayBrown")
			{
				return FontStyle.SegoeuibNormalYellow27_UnderlayBrown;
			}
			if (aa == "SegoeuibNormalWhite27_UnderlayBrown")
			{
				return FontStyle.SegoeuibNormalWhite27_UnderlayBrown;
			}
			if (aa == "SegoeuibNormalWhite30")
			{
				return FontStyle.SegoeuibNormalWhite30;
			}
			if (aa == "SegoeuibNormalWhite30_UnderlayBrown")
			{
				return FontStyle.SegoeuibNormalWhite30_UnderlayBrown;
			}
			// Position 59 resumes the Brushtype names. Lookup cost grows with position: an input
			// matching here is first compared against 59 literals that fail.
			if (aa == "BrushtypeSemiboldBoldBrown27")
			{
				return FontStyle.BrushtypeSemiboldBoldBrown27;
			}
			if (aa == "BrushtypeSemiboldBoldDarkBlue27")
			{
				return FontStyle.BrushtypeSemiboldBoldDarkBlue27;
			}
			if (aa == "BrushtypeSemiboldBoldYellow28_OutlineBrown")
			{
				return FontStyle.BrushtypeSemiboldBoldYellow28_OutlineBrown;
			}
			if (aa == "BrushtypeSemiboldNormalYellow30_UnderlayBrown")
			{
				return FontStyle.BrushtypeSemiboldNormalYellow30_UnderlayBrown;
			}
			if (aa == "BrushtypeSemiboldNormalDarkViolet30")
			{
				return FontStyle.BrushtypeSemiboldNormalDarkViolet30;
			}
			if (aa == "BrushtypeSemiboldBoldWhite31_UnderlayDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldBoldWhite31_UnderlayDarkBlue;
			}
			if (aa == "BrushtypeSemiboldNormalBrown31_UnderlayLightBrown")
			{
				return FontStyle.BrushtypeSemiboldNormalBrown31_UnderlayLightBrown;
			}
			if (aa == "BrushtypeSemiboldNormalRed32_OutlineRed")
			{
				return FontStyle.BrushtypeSemiboldNormalRed32_OutlineRed;
			}
			if (aa == "BrushtypeSemiboldNormalGreen32_OutlineDarkBrown")
			{
				return FontStyle.BrushtypeSemiboldNormalGreen32_OutlineDarkBrown;
			}
			if (aa == "BrushtypeSemiboldNormalDarkRed32")
			{
				return FontStyle.BrushtypeSemiboldNormalDarkRed32;
			}
			if (aa == "BrushtypeSemiboldNormalWhite32_UnderlayDarkPurple")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite32_UnderlayDarkPurple;
			}
			if (aa == "BrushtypeSemiboldNormalYellow32_UnderlayPurple")
			{
				return FontStyle.BrushtypeSemiboldNormalYellow32_UnderlayPurple;
			}
			// Positions 71 and 72 have no Normal or Bold word after "Semibold", unlike most
			// Brushtype names. They are matched exactly as written, since no normalisation takes
			// place.
			if (aa == "BrushtypeSemiboldDarkBlue32")
			{
				return FontStyle.BrushtypeSemiboldDarkBlue32;
			}
			if (aa == "BrushtypeSemiboldBlue32")
			{
				return FontStyle.BrushtypeSemiboldBlue32;
			}
			if (aa == "BrushtypeSemiboldNormalRed32_UnderlayDarkRed")
			{
				return FontStyle.BrushtypeSemiboldNormalRed32_UnderlayDarkRed;
			}
			if (aa == "BrushtypeSemiboldNormalGreen34_UnderlayDarkPurple")
			{
				return FontStyle.BrushtypeSemiboldNormalGreen34_UnderlayDarkPurple;
			}
			if (aa == "BrushtypeSemiboldNormalDarkBlue34")
			{
				return FontStyle.BrushtypeSemiboldNormalDarkBlue34;
			}
			if (aa == "BrushtypeSemiboldNormalWhite36_UnderlayBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite36_UnderlayBlue;
			}
			if (aa == "BrushtypeSemiboldYellow36_Outline")
			{
				return FontStyle.BrushtypeSemiboldYellow36_Outline;
			}
			// Positions 78 and 79 differ only by the word "Normal" in the middle. They are
			// separate members, so the two literals return different values, 78 and 79.
			if (aa == "BrushtypeSemiboldWhite36_UnderlayPurple")
			{
				return FontStyle.BrushtypeSemiboldWhite36_UnderlayPurple;
			}
			if (aa == "BrushtypeSemiboldNormalWhite36_UnderlayPurple")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite36_UnderlayPurple;
			}
			if (aa == "BrushtypeSemiboldWhite37_UnderlayBrown")
			{
				return FontStyle.BrushtypeSemiboldWhite37_UnderlayBrown;
			}
			if (aa == "BrushtypeSemiboldNormalWhite38_UnderlayDarkRed")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite38_UnderlayDarkRed;
			}
			if (aa == "BrushtypeSemiboldNormalWhite38_OutlineBlack")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite38_OutlineBlack;
			}
			if (aa == "BrushtypeSemiboldNormalWhite38_OutlineDarkPurple")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite38_OutlineDarkPurple;
			}
			if (aa == "BrushtypeSemiboldNormalBlue38_UnderlayDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalBlue38_UnderlayDarkBlue;
			}
			if (aa == "BrushtypeSemiboldNormalYellow38_UnderlayDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalYellow38_UnderlayDarkBlue;
			}
			if (aa == "BrushtypeSemiboldNormalWhite40_UnderlayBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite40_UnderlayBlue;
			}
			if (aa == "BrushtypeSemiboldNormalWhite40_UnderlayPurple")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite40_UnderlayPurple;
			}
			// Position 88 is a Segoeuib name placed among Brushtype entries. Its place in the enum
			// fixes its value at 88; moving only this test within the parser would change lookup
			// cost and nothing else.
			if (aa == "SegoeuibNormalWhite44_OutlineBlue")
			{
				return FontStyle.SegoeuibNormalWhite44_OutlineBlue;
			}
			if (aa == "BrushtypeSemiboldNormalYellow44_OutlineDarkRed")
			{
				return FontStyle.BrushtypeSemiboldNormalYellow44_OutlineDarkRed;
			}
			if (aa == "BrushtypeSemiboldNormalWhite44_UnderlayGreen")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite44_UnderlayGreen;
			}
			if (aa == "BrushtypeSemiboldNormalWhite45_UnderlayBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite45_UnderlayBlue;
			}
			if (aa == "BrushtypeSemiboldNormalWhite45_UnderlayPurple")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite45_UnderlayPurple;
			}
			if (aa == "BrushtypeSemiboldNormalWhite48")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite48;
			}
			if (aa == "BrushtypeSemiboldNormalWhite50_UnderlayBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite50_UnderlayBlue;
			}
			if (aa == "BrushtypeSemiboldNormalWhite50_UnderlayDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite50_UnderlayDarkBlue;
			}
			if (aa == "BrushtypeSemiboldNormalWhite50_UnderlayDarkGreen")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite50_UnderlayDarkGreen;
			}
			if (aa == "BrushtypeSemiboldNormalWhite50_UnderlayPurple")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite50_UnderlayPurple;
			}
			if (aa == "BrushtypeSemiboldNormalWhite50_OutlineBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite50_OutlineBlue;
			}
			if (aa == "BrushtypeSemiboldNormalWhite62_UnderlayDarkBlue")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite62_UnderlayDarkBlue;
			}
			if (aa == "BrushtypeSemiboldNormalWhite62_UnderlayGreen")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite62_UnderlayGreen;
			}
			if (aa == "BrushtypeSemiboldNormalWhite62_OutlineLightBrown")
			{
				return FontStyle.BrushtypeSemiboldNormalWhite62_OutlineLightBrown;
			}
			if (aa == "BrushtypeSemiboldNormalBlue62")
			{
				return FontStyle.BrushtypeSemiboldNormalBlue62;
			}
			// Trace: ParseFontStyle("SegoeuibBoldBlack19") fails the 103 tests before this one and
			// then returns the member whose numeric value is 103.
			if (aa == "SegoeuibBoldBlack19")
			{
				return FontStyle.SegoeuibBoldBlack19;
			}
			// Position 104 starts the Bips names. The Afuturaround names follow from 109 and the
			// MyriadPro names from 122, and each of these three groups runs unbroken to the end of
			// the list.
			if (aa == "BipsNormalRed26_UnderlayDarkRed")
			{
				return FontStyle.BipsNormalRed26_UnderlayDarkRed;
			}
			if (aa == "BipsNormalYellow26_UnderlayBrown")
			{
				return FontStyle.BipsNormalYellow26_UnderlayBrown;
			}
			if (aa == "BipsNormalLightBlue26_OutlineBlue")
			{
				return FontStyle.BipsNormalLightBlue26_OutlineBlue;
			}
			if (aa == "BipsNormalWhite31_UnderlayBlue")
			{
				return FontStyle.BipsNormalWhite31_UnderlayBlue;
			}
			if (aa == "BipsNormalWhite36_UnderlayTurquoise")
			{
				return FontStyle.BipsNormalWhite36_UnderlayTurquoise;
			}
			// Position 109. Several Afuturaround literals below share everything except the number
			// or the colour words, for example the 24, 25 and 26 variants of the
			// LightBlue/OutlineBlue name. Each is still a distinct whole string, so each maps to
			// its own member.
			if (aa == "AfuturaroundBoldLightBlue24_OutlineBlue")
			{
				return FontStyle.AfuturaroundBoldLightBlue24_OutlineBlue;
			}
			if (aa == "AfuturaroundBoldDarkRed24_OutlineYellow")
			{
				return FontStyle.AfuturaroundBoldDarkRed24_OutlineYellow;
			}
			if (aa == "AfuturaroundBoldLightBlue25_OutlineBlue")
			{
				return FontStyle.AfuturaroundBoldLightBlue25_OutlineBlue;
			}
			if (aa == "AfuturaroundBoldDarkRed26_OutlineYellow")
			{
				return FontStyle.AfuturaroundBoldDarkRed26_OutlineYellow;
			}
			if (aa == "AfuturaroundBoldDarkViolet26_OutlineYellow")
			{
				return FontStyle.AfuturaroundBoldDarkViolet26_OutlineYellow;
			}
			if (aa == "AfuturaroundBoldDarkGreen26_OutlineLightGreen")
			{
				return FontStyle.AfuturaroundBoldDarkGreen26_OutlineLightGreen;
			}
			if (aa == "AfuturaroundBoldLightBlue26_OutlineBlue")
			{
				return FontStyle.AfuturaroundBoldLightBlue26_OutlineBlue;
			}
			if (aa == "AfuturaroundBoldBlue26_OutlineLightViolet")
			{
				return FontStyle.AfuturaroundBoldBlue26_OutlineLightViolet;
			}
			if (aa == "AfuturaroundBoldLightBlue26_OutlineDarkRed")
			{
				return FontStyle.AfuturaroundBoldLightBlue26_OutlineDarkRed;
			}
			if (aa == "AfuturaroundBoldLightGreen26_OutlineGreen")
			{
				return FontStyle.AfuturaroundBoldLightGreen26_OutlineGreen;
			}
			if (aa == "AfuturaroundBoldLightOrange26_OutlineBrown")
			{
				return FontStyle.AfuturaroundBoldLightOrange26_OutlineBrown;
			}
			if (aa == "AfuturaroundBoldLightGreen26_OutlineDarkGreen")
			{
				return FontStyle.AfuturaroundBoldLightGreen26_OutlineDarkGreen;
			}
			if (aa == "AfuturaroundBoldLightBlue51_OutlineBlue")
			{
				return FontStyle.AfuturaroundBoldLightBlue51_OutlineBlue;
			}
			// Position 122. Regular and Semibold MyriadPro names alternate from here on, as at 18,
			// 19 and 22. Only the exact spelling selects one.
			if (aa == "MyriadProRegularNormalBlack18")
			{
				return FontStyle.MyriadProRegularNormalBlack18;
			}
			if (aa == "MyriadProSemiboldNormalBlack19")
			{
				return FontStyle.MyriadProSemiboldNormalBlack19;
			}
			if (aa == "MyriadProRegularNormalBlack22")
			{
				return FontStyle.MyriadProRegularNormalBlack22;
			}
			if (aa == "MyriadProSemiboldNormalBlack24")
			{
				return FontStyle.MyriadProSemiboldNormalBlack24;
			}
			if (aa == "MyriadProSemiboldNormalWhite24")
			{
				return FontStyle.MyriadProSemiboldNormalWhite24;
			}
			if (aa == "MyriadProSemiboldBoldLightBlue26_OutlineBlue")
			{
				return FontStyle.MyriadProSemiboldBoldLightBlue26_OutlineBlue;
			}
			if (aa == "MyriadProSemiboldBoldDarkRed38_OutlineYellow")
			{
				return FontStyle.MyriadProSemiboldBoldDarkRed38_OutlineYellow;
			}
			if (aa == "MyriadProSemiboldNormalBlack38")
			{
				return FontStyle.MyriadProSemiboldNormalBlack38;
			}
			// Position 130, the worst case for a valid name. It is reached only after 130 failed
			// comparisons and returns the highest enum value, 130.
			if (aa == "MyriadProSemiboldNormalDarkRed60")
			{
				return FontStyle.MyriadProSemiboldNormalDarkRed60;
			}
			// Reached for null, differently cased, padded or unknown input. The message appends aa
			// to the fixed text, and a null aa adds nothing to it. A member added to the enum
			// without a test above also lands here, even though it is a valid member.
			throw new NullArgumentException("wrong enum value: " + aa);
		}

		/// <summary>
		/// Key under which RegisterFontStyles adds every name. As a const, its text is compiled
		/// into every caller that uses it, so changing the text means rebuilding those callers too.
		/// </summary>
		public const string FontStyleEnumName = "FontStyleEnum";
		
		/// <summary>
		/// Makes one call to GameContext.AddKeyedValue per name, 131 in all, in enum declaration
		/// order, each with FontStyleEnumName as the first argument. The names are literals, not
		/// values read from the enum, so a renamed member keeps its old text here until edited.
		/// Calling the method again repeats all 131 calls; what that does depends on
		/// GameContext.AddKeyedValue.
		/// </summary>
		public static void RegisterFontStyles()
		{
			// First registration, the name of enum value 0. Because the order here matches the
			// declaration order, the n-th name added is the member with value n-1.
			GameContext.AddKeyedValue(FontStyleEnumName, "System");
			GameContext.AddKeyedValue(FontStyleEnumName, "ButtonFont");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibBoldDarkRed22");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibBoldDarkRed18");
			GameContext.AddKeyedValue(FontStyleEnumName, "SeguisbiItalicDarkRed16");
			GameContext.AddKeyedValue(FontStyleEnumName, "SeguisbiBoldYellow30_OutlineGreen");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibBoldLightYellow20");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibBoldDarkRed20");
			GameContext.AddKeyedValue(FontStyleEnumName, "SeguisbNormalDarkRed24");
			GameContext.AddKeyedValue(FontStyleEnumName, "SeguisbNormalPink24");
			GameContext.AddKeyedValue(FontStyleEnumName, "SeguisbNormalDarkRed36");
			GameContext.AddKeyedValue(FontStyleEnumName, "SeguisbNormalDarkRed20");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuiNormalDarkRed24");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalLightBrown24");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalDarkBrown24");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBrown19");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalGreen19");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalGray21_UnderlayBlack");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldYellow21_UnderlayDarkRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldGreen21_UnderlayDarkRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite22_UnderlayDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldYellow22_UnderlayDarkRed");
			// Registers the same bare "_Underlay" spelling that the parser accepts at position 22,
			// so this text parses back unchanged.
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalYellow22_Underlay");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalYellow25_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBlue25");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalDarkRed25_WithLineSpacing");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalYellow25_UnderlayBlack");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalYellow26_UnderlayBlack");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldRed28");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBrown28");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldDarkRed28");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldPink28");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalLightGreen28_UnderlayDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite28_Brown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite28_UnderlayDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite28_UnderlayBlack");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldDarkGreen31_WithCharSpacing");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBrown32");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBrown32_WithLineSpacing");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldYellow35_OutlineDarkRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBrown36_WithLineSpacing");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBlue38_OutlineDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalYellow38_OutlineDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldRed40");
			// Registration 45, the first name of the second Segoeuib run, at the same position as
			// in the parser and the enum.
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalWhite14");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalLightBrown15_WithCharSpacing");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalYellow19_UnderlayDarkBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalBrown19_OutlineYellow");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalBlack19_OutlineWhite");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibBoldGray19_OutlineWhite");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibBoldDarkRed19_OutlineWhite");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalLightYellow21_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalLightYellow22_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalYellow24_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalYellow27_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalWhite27_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalWhite30");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalWhite30_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldBrown27");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldDarkBlue27");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldYellow28_OutlineBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalYellow30_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalDarkViolet30");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBoldWhite31_UnderlayDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBrown31_UnderlayLightBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalRed32_OutlineRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalGreen32_OutlineDarkBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalDarkRed32");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite32_UnderlayDarkPurple");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalYellow32_UnderlayPurple");
			// Registrations 71 and 72 are the two names without Normal or Bold after "Semibold",
			// spelled as the parser expects.
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldDarkBlue32");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldBlue32");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalRed32_UnderlayDarkRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalGreen34_UnderlayDarkPurple");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalDarkBlue34");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite36_UnderlayBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldYellow36_Outline");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldWhite36_UnderlayPurple");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite36_UnderlayPurple");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldWhite37_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite38_UnderlayDarkRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite38_OutlineBlack");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite38_OutlineDarkPurple");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBlue38_UnderlayDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalYellow38_UnderlayDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite40_UnderlayBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite40_UnderlayPurple");
			// The Segoeuib name at position 88 sits here between Brushtype names as well,
			// mirroring the parser and enum order.
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibNormalWhite44_OutlineBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalYellow44_OutlineDarkRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite44_UnderlayGreen");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite45_UnderlayBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite45_UnderlayPurple");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite48");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite50_UnderlayBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite50_UnderlayDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite50_UnderlayDarkGreen");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite50_UnderlayPurple");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite50_OutlineBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite62_UnderlayDarkBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite62_UnderlayGreen");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalWhite62_OutlineLightBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BrushtypeSemiboldNormalBlue62");
			GameContext.AddKeyedValue(FontStyleEnumName, "SegoeuibBoldBlack19");
			// Bips names from position 104, Afuturaround from 109 and MyriadPro from 122, grouped
			// the same way as in the parser.
			GameContext.AddKeyedValue(FontStyleEnumName, "BipsNormalRed26_UnderlayDarkRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "BipsNormalYellow26_UnderlayBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "BipsNormalLightBlue26_OutlineBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BipsNormalWhite31_UnderlayBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "BipsNormalWhite36_UnderlayTurquoise");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldLightBlue24_OutlineBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldDarkRed24_OutlineYellow");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldLightBlue25_OutlineBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldDarkRed26_OutlineYellow");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldDarkViolet26_OutlineYellow");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldDarkGreen26_OutlineLightGreen");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldLightBlue26_OutlineBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldBlue26_OutlineLightViolet");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldLightBlue26_OutlineDarkRed");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldLightGreen26_OutlineGreen");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldLightOrange26_OutlineBrown");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldLightGreen26_OutlineDarkGreen");
			GameContext.AddKeyedValue(FontStyleEnumName, "AfuturaroundBoldLightBlue51_OutlineBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "MyriadProRegularNormalBlack18");
			GameContext.AddKeyedValue(FontStyleEnumName, "MyriadProSemiboldNormalBlack19");
			GameContext.AddKeyedValue(FontStyleEnumName, "MyriadProRegularNormalBlack22");
			GameContext.AddKeyedValue(FontStyleEnumName, "MyriadProSemiboldNormalBlack24");
			GameContext.AddKeyedValue(FontStyleEnumName, "MyriadProSemiboldNormalWhite24");
			GameContext.AddKeyedValue(FontStyleEnumName, "MyriadProSemiboldBoldLightBlue26_OutlineBlue");
			GameContext.AddKeyedValue(FontStyleEnumName, "MyriadProSemiboldBoldDarkRed38_OutlineYellow");
			GameContext.AddKeyedValue(FontStyleEnumName, "MyriadProSemiboldNormalBlack38");
			// Last of the 131 registrations, the name of enum value 130. A style appended to the
			// enum needs a matching call after this one and a test placed before the throw in
			// ParseFontStyle.
			GameContext.AddKeyedValue(FontStyleEnumName, "MyriadProSemiboldNormalDarkRed60");
		}
		
		
		
		/// <summary>
		/// Nested in FontStyles, so it is distinct from UnityEngine.FontStyle. No member sets a
		/// value, so values run from 0 to 130, each one more than the member before it. Inserting a
		/// member anywhere but the end shifts every later value by one. For example, a member
		/// placed before ButtonFont moves ButtonFont from 1 to 2, and any integer already held for
		/// a style would then name a different member.
		/// </summary>
		public enum FontStyle
		{
			/// <summary>
			/// Value 0, which is also default(FontStyle), so an unassigned value of this type reads
			/// as System. Renaming any member breaks the compile of ParseFontStyle's matching
			/// return statement. The literals in both methods still compile, though, and must be
			/// changed by hand.
			/// </summary>
			System,
			ButtonFont,
			SegoeuibBoldDarkRed22,
			SegoeuibBoldDarkRed18,
			SeguisbiItalicDarkRed16,
			SeguisbiBoldYellow30_OutlineGreen,
			SegoeuibBoldLightYellow20,
			SegoeuibBoldDarkRed20,
			SeguisbNormalDarkRed24,
			SeguisbNormalPink24,
			SeguisbNormalDarkRed36,
			SeguisbNormalDarkRed20,
			SegoeuiNormalDarkRed24,
			BrushtypeSemiboldNormalLightBrown24,
			BrushtypeSemiboldNormalDarkBrown24,
			BrushtypeSemiboldNormalBrown19,
			BrushtypeSemiboldNormalGreen19,
			BrushtypeSemiboldNormalGray21_UnderlayBlack,
			BrushtypeSemiboldBoldYellow21_UnderlayDarkRed,
			BrushtypeSemiboldBoldGreen21_UnderlayDarkRed,
			BrushtypeSemiboldNormalWhite22_UnderlayDarkBlue,
			BrushtypeSemiboldBoldYellow22_UnderlayDarkRed,
			/// <summary>
			/// Value 22, with the bare "_Underlay" suffix that the parser and registration literals
			/// repeat exactly.
			/// </summary>
			BrushtypeSemiboldNormalYellow22_Underlay,
			BrushtypeSemiboldNormalYellow25_UnderlayBrown,
			BrushtypeSemiboldNormalBlue25,
			BrushtypeSemiboldNormalDarkRed25_WithLineSpacing,
			BrushtypeSemiboldNormalYellow25_UnderlayBlack,
			BrushtypeSemiboldNormalYellow26_UnderlayBlack,
			BrushtypeSemiboldBoldRed28,
			BrushtypeSemiboldNormalBrown28,
			BrushtypeSemiboldBoldDarkRed28,
			BrushtypeSemiboldBoldPink28,
			BrushtypeSemiboldNormalLightGreen28_UnderlayDarkBlue,
			/// <summary>
			/// Value 33, the member with the "_Brown" suffix returned at parser position 33.
			/// </summary>
			BrushtypeSemiboldNormalWhite28_Brown,
			BrushtypeSemiboldNormalWhite28_UnderlayDarkBlue,
			BrushtypeSemiboldNormalWhite28_UnderlayBlack,
			BrushtypeSemiboldBoldDarkGreen31_WithCharSpacing,
			BrushtypeSemiboldBoldYellow31_OutlineDarkRed,
			BrushtypeSemiboldNormalBrown32,
			BrushtypeSemiboldNormalBrown32_WithLineSpacing,
			BrushtypeSemiboldBoldYellow35_OutlineDarkRed,
			BrushtypeSemiboldNormalBrown36_WithLineSpacing,
			BrushtypeSemiboldNormalBlue38_OutlineDarkBlue,
			BrushtypeSemiboldNormalYellow38_OutlineDarkBlue,
			BrushtypeSemiboldBoldRed40,
			/// <summary>
			/// Value 45, first of the second Segoeuib run.
			/// </summary>
			SegoeuibNormalWhite14,
			SegoeuibNormalLightBrown15_WithCharSpacing,
			SegoeuibNormalYellow19_UnderlayDarkBrown,
			SegoeuibNormalBrown19_OutlineYellow,
			SegoeuibNormalBlack19_OutlineWhite,
			SegoeuibBoldGray19_OutlineWhite,
			SegoeuibBoldDarkRed19_OutlineWhite,
			SegoeuibNormalLightYellow21_UnderlayBrown,
			SegoeuibNormalLightYellow22_UnderlayBrown,
			SegoeuibNormalYellow24_UnderlayBrown,
			SegoeuibNormalYellow27_UnderlayBrown,
			SegoeuibNormalWhite27_UnderlayBrown,
			SegoeuibNormalWhite30,
			SegoeuibNormalWhite30_UnderlayBrown,
			BrushtypeSemiboldBoldBrown27,
			BrushtypeSemiboldBoldDarkBlue27,
			BrushtypeSemiboldBoldYellow28_OutlineBrown,
			BrushtypeSemiboldNormalYellow30_UnderlayBrown,
			BrushtypeSemiboldNormalDarkViolet30,
			BrushtypeSemiboldBoldWhite31_UnderlayDarkBlue,
			BrushtypeSemiboldNormalBrown31_UnderlayLightBrown,
			BrushtypeSemiboldNormalRed32_OutlineRed,
			BrushtypeSemiboldNormalGreen32_OutlineDarkBrown,
			BrushtypeSemiboldNormalDarkRed32,
			BrushtypeSemiboldNormalWhite32_UnderlayDarkPurple,
			BrushtypeSemiboldNormalYellow32_UnderlayPurple,
			/// <summary>
			/// Values 71 and 72, the two Brushtype names without Normal or Bold.
			/// </summary>
			BrushtypeSemiboldDarkBlue32,
			BrushtypeSemiboldBlue32,
			BrushtypeSemiboldNormalRed32_UnderlayDarkRed,
			BrushtypeSemiboldNormalGreen34_UnderlayDarkPurple,
			BrushtypeSemiboldNormalDarkBlue34,
			BrushtypeSemiboldNormalWhite36_UnderlayBlue,
			BrushtypeSemiboldYellow36_Outline,
			/// <summary>
			/// Values 78 and 79 on these two lines differ only by "Normal", as do their parser
			/// literals.
			/// </summary>
			BrushtypeSemiboldWhite36_UnderlayPurple,
			BrushtypeSemiboldNormalWhite36_UnderlayPurple,
			BrushtypeSemiboldWhite37_UnderlayBrown,
			BrushtypeSemiboldNormalWhite38_UnderlayDarkRed,
			BrushtypeSemiboldNormalWhite38_OutlineBlack,
			BrushtypeSemiboldNormalWhite38_OutlineDarkPurple,
			BrushtypeSemiboldNormalBlue38_UnderlayDarkBlue,
			BrushtypeSemiboldNormalYellow38_UnderlayDarkBlue,
			BrushtypeSemiboldNormalWhite40_UnderlayBlue,
			BrushtypeSemiboldNormalWhite40_UnderlayPurple,
			/// <summary>
			/// Value 88, the Segoeuib name placed among the Brushtype members.
			/// </summary>
			SegoeuibNormalWhite44_OutlineBlue,
			BrushtypeSemiboldNormalYellow44_OutlineDarkRed,
			BrushtypeSemiboldNormalWhite44_UnderlayGreen,
			BrushtypeSemiboldNormalWhite45_UnderlayBlue,
			BrushtypeSemiboldNormalWhite45_UnderlayPurple,
			BrushtypeSemiboldNormalWhite48,
			BrushtypeSemiboldNormalWhite50_UnderlayBlue,
			BrushtypeSemiboldNormalWhite50_UnderlayDarkBlue,
			BrushtypeSemiboldNormalWhite50_UnderlayDarkGreen,
			BrushtypeSemiboldNormalWhite50_UnderlayPurple,
			BrushtypeSemiboldNormalWhite50_OutlineBlue,
			BrushtypeSemiboldNormalWhite62_UnderlayDarkBlue,
			BrushtypeSemiboldNormalWhite62_UnderlayGreen,
			BrushtypeSemiboldNormalWhite62_OutlineLightBrown,
			BrushtypeSemiboldNormalBlue62,
			/// <summary>
			/// Value 103, returned after 103 failed comparisons in ParseFontStyle.
			/// </summary>
			SegoeuibBoldBlack19,
			/// <summary>
			/// Values 104 to 108 are the Bips names.
			/// </summary>
			BipsNormalRed26_UnderlayDarkRed,
			BipsNormalYellow26_UnderlayBrown,
			BipsNormalLightBlue26_OutlineBlue,
			BipsNormalWhite31_UnderlayBlue,
			BipsNormalWhite36_UnderlayTurquoise,
			/// <summary>
			/// Values 109 to 121 are the Afuturaround names.
			/// </summary>
			AfuturaroundBoldLightBlue24_OutlineBlue,
			AfuturaroundBoldDarkRed24_OutlineYellow,
			AfuturaroundBoldLightBlue25_OutlineBlue,
			AfuturaroundBoldDarkRed26_OutlineYellow,
			AfuturaroundBoldDarkViolet26_OutlineYellow,
			AfuturaroundBoldDarkGreen26_OutlineLightGreen,
			AfuturaroundBoldLightBlue26_OutlineBlue,
			AfuturaroundBoldBlue26_OutlineLightViolet,
			AfuturaroundBoldLightBlue26_OutlineDarkRed,
			AfuturaroundBoldLightGreen26_OutlineGreen,
			AfuturaroundBoldLightOrange26_OutlineBrown,
			AfuturaroundBoldLightGreen26_OutlineDarkGreen,
			AfuturaroundBoldLightBlue51_OutlineBlue,
			/// <summary>
			/// Values 122 to 130 are the MyriadPro names.
			/// </summary>
			MyriadProRegularNormalBlack18,
			MyriadProSemiboldNormalBlack19,
			MyriadProRegularNormalBlack22,
			MyriadProSemiboldNormalBlack24,
			MyriadProSemiboldNormalWhite24,
			MyriadProSemiboldBoldLightBlue26_OutlineBlue,
			MyriadProSemiboldBoldDarkRed38_OutlineYellow,
			MyriadProSemiboldNormalBlack38,
			/// <summary>
			/// Highest value, 130. It has no trailing comma, so appending a member means adding one
			/// here first.
			/// </summary>
			MyriadProSemiboldNormalDarkRed60
		}
	}
}
