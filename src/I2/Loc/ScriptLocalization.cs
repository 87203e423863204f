/*
 * Exposes localization terms as typed static properties, and each getter forwards a fixed term
 * string through the Get overloads to LocalizationManager.GetTermTranslation. Top-level properties
 * use bare term names, while each nested static class groups terms that share a category prefix
 * such as "store/" or "ui/". Nothing is cached: every property read does a fresh lookup, so the
 * text reflects whatever state LocalizationManager holds at that moment. The four Get overloads
 * differ only in how many of the right-to-left, line-length and number-handling arguments the
 * caller supplies, and every property uses the one-argument form.
 */
using System;

namespace I2.Loc
{
	/// <summary>
	/// Static, so it is never instantiated; callers reach terms through the type name, as in
	/// ScriptLocalization.ui.pause.
	/// </summary>
	public static class ScriptLocalization
	{
		/// <summary>
		/// Default form: it passes LocalizationManager.IsRight2Left, read at each call, as
		/// FixForRTL, with 0 for maxLineLengthForRTL and false for ignoreNumbers. Every property
		/// below goes through this overload.
		/// </summary>
		public static global::System.String Get(global::System.String Term) { return LocalizationManager.GetTermTranslation(Term, LocalizationManager.IsRight2Left, 0, false); }
		/// <summary>
		/// Same as the one-argument form, except the caller decides FixForRTL instead of inheriting
		/// IsRight2Left; the other two arguments stay 0 and false.
		/// </summary>
		public static global::System.String Get(global::System.String Term, global::System.Boolean FixForRTL) { return LocalizationManager.GetTermTranslation(Term, FixForRTL, 0, false); }
		/// <summary>
		/// Adds the line-length argument; passing 0 here makes the same call as the two-argument
		/// overload.
		/// </summary>
		public static global::System.String Get(global::System.String Term, global::System.Boolean FixForRTL, global::System.Int32 maxLineLengthForRTL) { return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL, false); }
		/// <summary>
		/// Full form: all four arguments reach GetTermTranslation unchanged, and the shorter
		/// overloads are shorthands for it with fixed trailing values.
		/// </summary>
		public static global::System.String Get(global::System.String Term, global::System.Boolean FixForRTL, global::System.Int32 maxLineLengthForRTL, global::System.Boolean ignoreNumbers) { return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreNumbers); }

		/// <summary>
		/// Top-level terms have no category prefix, so the string passed to Get is the whole term.
		/// </summary>
		public static global::System.String CopyrightLowBanner { get { return Get("CopyrightLowBanner"); } }
		/// <summary>
		/// Where the term contains a space, the property name uses an underscore instead: Get_Help
		/// reads the term "Get Help" and Main_Menu reads "Main Menu". The string is what gets
		/// looked up, so renaming the property alone leaves the lookup unchanged.
		/// </summary>
		public static global::System.String Get_Help { get { return Get("Get Help"); } }
		public static global::System.String INSANIBU { get { return Get("INSANIBU"); } }
		public static global::System.String Main_Menu { get { return Get("Main Menu"); } }
		public static global::System.String Music { get { return Get("Music"); } }
		public static global::System.String Options { get { return Get("Options"); } }
		/// <summary>
		/// Sound_FX maps to "Sound FX", following the same underscore-for-space pattern.
		/// </summary>
		public static global::System.String Sound_FX { get { return Get("Sound FX"); } }
		/// <summary>
		/// Adding a term means adding a property whose string matches the term exactly; the
		/// compiler checks only the property name, so a misspelt string still compiles and requests
		/// a term that does not exist.
		/// </summary>
		public static global::System.String Version { get { return Get("Version"); } }
		
		/// <summary>
		/// Nested classes mirror term categories. Each property reads the class name, a slash and
		/// the property name, so dailyreward.header reads "dailyreward/header".
		/// </summary>
		public static class dailyreward
		{
			/// <summary>
			/// Like the top-level getters, these call Get with one argument, so right-to-left
			/// handling follows IsRight2Left at the moment of the read.
			/// </summary>
			public static global::System.String header { get { return ScriptLocalization.Get("dailyreward/header"); } }
			public static global::System.String instructions { get { return ScriptLocalization.Get("dailyreward/instructions"); } }
			public static global::System.String readytoopen { get { return ScriptLocalization.Get("dailyreward/readytoopen"); } }
			public static global::System.String unclaimed { get { return ScriptLocalization.Get("dailyreward/unclaimed"); } }
		}
		
		/// <summary>
		/// Grouping by class lets the same short name exist in several categories without clashing,
		/// since each name resolves to its own prefixed term.
		/// </summary>
		public static class fishpanel
		{
			public static global::System.String age { get { return ScriptLocalization.Get("fishpanel/age"); } }
			public static global::System.String baby { get { return ScriptLocalization.Get("fishpanel/baby"); } }
			public static global::System.String currentprice { get { return ScriptLocalization.Get("fishpanel/currentprice"); } }
			public static global::System.String delete { get { return ScriptLocalization.Get("fishpanel/delete"); } }
			public static global::System.String fed { get { return ScriptLocalization.Get("fishpanel/fed"); } }
			public static global::System.String health { get { return ScriptLocalization.Get("fishpanel/health"); } }
			public static global::System.String juvenile { get { return ScriptLocalization.Get("fishpanel/juvenile"); } }
			/// <summary>
			/// price and currentprice are distinct terms, and fishstore.askingprice and
			/// species.setprice are further separate entries, so editing one translation leaves the
			/// others unchanged.
			/// </summary>
			public static global::System.String price { get { return ScriptLocalization.Get("fishpanel/price"); } }
			public static global::System.String rarity { get { return ScriptLocalization.Get("fishpanel/rarity"); } }
			public static global::System.String status { get { return ScriptLocalization.Get("fishpanel/status"); } }
		}
		
		/// <summary>
		/// Four terms sit under the "fishstate/" prefix. Each read returns a new lookup result, so
		/// a caller that stores the returned string keeps the old text after a language change.
		/// </summary>
		public static class fishstate
		{
			public static global::System.String dead { get { return ScriptLocalization.Get("fishstate/dead"); } }
			public static global::System.String fungal { get { return ScriptLocalization.Get("fishstate/fungal"); } }
			public static global::System.String ick { get { return ScriptLocalization.Get("fishstate/ick"); } }
			public static global::System.String pregnant { get { return ScriptLocalization.Get("fishstate/pregnant"); } }
		}
		
		/// <summary>
		/// fishstore.sold and species.fishsold read different terms despite their similar names.
		/// </summary>
		public static class fishstore
		{
			public static global::System.String askingprice { get { return ScriptLocalization.Get("fishstore/askingprice"); } }
			public static global::System.String constructioninprogress { get { return ScriptLocalization.Get("fishstore/constructioninprogress"); } }
			public static global::System.String fishforsale { get { return ScriptLocalization.Get("fishstore/fishforsale"); } }
			public static global::System.String sold { get { return ScriptLocalization.Get("fishstore/sold"); } }
		}
		
		/// <summary>
		/// Privacy is the only category with a capitalised prefix; its string "Privacy/EULA" is
		/// passed exactly as written.
		/// </summary>
		public static class Privacy
		{
			public static global::System.String EULA { get { return ScriptLocalization.Get("Privacy/EULA"); } }
		}
		
		/// <summary>
		/// The nested class species and the property ui.species are different members. The class
		/// groups "species/..." terms, while ui.species reads the single term "ui/species". Inside
		/// ui, the simple name species refers to the property.
		/// </summary>
		public static class species
		{
			public static global::System.String bucksearned { get { return ScriptLocalization.Get("species/bucksearned"); } }
			/// <summary>
			/// defaultkey and specieskey are separate terms, as is ui.overridekey.
			/// </summary>
			public static global::System.String defaultkey { get { return ScriptLocalization.Get("species/defaultkey"); } }
			public static global::System.String findex { get { return ScriptLocalization.Get("species/findex"); } }
			public static global::System.String fishcured { get { return ScriptLocalization.Get("species/fishcured"); } }
			public static global::System.String fishsold { get { return ScriptLocalization.Get("species/fishsold"); } }
			public static global::System.String magicfish { get { return ScriptLocalization.Get("species/magicfish"); } }
			/// <summary>
			/// This reads "species/magicfishdiscovered", not the ui entry of the same name, so pick
			/// the class whose prefix matches the wanted term.
			/// </summary>
			public static global::System.String magicfishdiscovered { get { return ScriptLocalization.Get("species/magicfishdiscovered"); } }
			public static global::System.String nofishselected { get { return ScriptLocalization.Get("species/nofishselected"); } }
			public static global::System.String selected { get { return ScriptLocalization.Get("species/selected"); } }
			public static global::System.String selectmagicfish { get { return ScriptLocalization.Get("species/selectmagicfish"); } }
			public static global::System.String setprice { get { return ScriptLocalization.Get("species/setprice"); } }
			public static global::System.String specieschart { get { return ScriptLocalization.Get("species/specieschart"); } }
			public static global::System.String speciesdiscovered { get { return ScriptLocalization.Get("species/speciesdiscovered"); } }
			public static global::System.String specieskey { get { return ScriptLocalization.Get("species/specieskey"); } }
		}
		
		/// <summary>
		/// store.supplies and ui.supplies share a property name but read "store/supplies" and
		/// "ui/supplies" respectively.
		/// </summary>
		public static class store
		{
			public static global::System.String bank { get { return ScriptLocalization.Get("store/bank"); } }
			public static global::System.String decorations { get { return ScriptLocalization.Get("store/decorations"); } }
			public static global::System.String environment { get { return ScriptLocalization.Get("store/environment"); } }
			public static global::System.String foodquality { get { return ScriptLocalization.Get("store/foodquality"); } }
			public static global::System.String marketing { get { return ScriptLocalization.Get("store/marketing"); } }
			public static global::System.String research { get { return ScriptLocalization.Get("store/research"); } }
			public static global::System.String supplies { get { return ScriptLocalization.Get("store/supplies"); } }
			public static global::System.String upgrades { get { return ScriptLocalization.Get("store/upgrades"); } }
		}
		
		/// <summary>
		/// This is the largest group, and its property names are used verbatim as term suffixes,
		/// with no underscore or casing changes.
		/// </summary>
		public static class tutorial
		{
			public static global::System.String breedfish { get { return ScriptLocalization.Get("tutorial/breedfish"); } }
			public static global::System.String buyenvironmentresearch { get { return ScriptLocalization.Get("tutorial/buyenvironmentresearch"); } }
			public static global::System.String complete { get { return ScriptLocalization.Get("tutorial/complete"); } }
			public static global::System.String draganddrop { get { return ScriptLocalization.Get("tutorial/draganddrop"); } }
			public static global::System.String dragfishtoselltank { get { return ScriptLocalization.Get("tutorial/dragfishtoselltank"); } }
			public static global::System.String eggs { get { return ScriptLocalization.Get("tutorial/eggs"); } }
			public static global::System.String exitfishstore { get { return ScriptLocalization.Get("tutorial/exitfishstore"); } }
			public static global::System.String gothere { get { return ScriptLocalization.Get("tutorial/gothere"); } }
			public static global::System.String greatjob { get { return ScriptLocalization.Get("tutorial/greatjob"); } }
			public static global::System.String hitsellfishbutton { get { return ScriptLocalization.Get("tutorial/hitsellfishbutton"); } }
			public static global::System.String placeeggs { get { return ScriptLocalization.Get("tutorial/placeeggs"); } }
			public static global::System.String remember { get { return ScriptLocalization.Get("tutorial/remember"); } }
			public static global::System.String remembercriticalhealth { get { return ScriptLocalization.Get("tutorial/remembercriticalhealth"); } }
			public static global::System.String rememberhealthy { get { return ScriptLocalization.Get("tutorial/rememberhealthy"); } }
			public static global::System.String rememberresearch { get { return ScriptLocalization.Get("tutorial/rememberresearch"); } }
			public static global::System.String rememberresearchbottom { get { return ScriptLocalization.Get("tutorial/rememberresearchbottom"); } }
			public static global::System.String rememberresearchcomplete { get { return ScriptLocalization.Get("tutorial/rememberresearchcomplete"); } }
			public static global::System.String rememberresearchneeded { get { return ScriptLocalization.Get("tutorial/rememberresearchneeded"); } }
			public static global::System.String rememberresearchtop { get { return ScriptLocalization.Get("tutorial/rememberresearchtop"); } }
			public static global::System.String rememberselltank { get { return ScriptLocalization.Get("tutorial/rememberselltank"); } }
			/// <summary>
			/// summaryFishHealth keeps mixed case in its term string, unlike its lowercase
			/// neighbours; the string is passed exactly as written, capitals included.
			/// </summary>
			public static global::System.String summaryFishHealth { get { return ScriptLocalization.Get("tutorial/summaryFishHealth"); } }
			public static global::System.String summaryhatch { get { return ScriptLocalization.Get("tutorial/summaryhatch"); } }
			public static global::System.String summaryraiseandbreed { get { return ScriptLocalization.Get("tutorial/summaryraiseandbreed"); } }
			public static global::System.String summaryresearching { get { return ScriptLocalization.Get("tutorial/summaryresearching"); } }
			public static global::System.String summarysellfish { get { return ScriptLocalization.Get("tutorial/summarysellfish"); } }
			public static global::System.String summarytankupgrade { get { return ScriptLocalization.Get("tutorial/summarytankupgrade"); } }
			public static global::System.String summaryusecoins { get { return ScriptLocalization.Get("tutorial/summaryusecoins"); } }
			public static global::System.String tutorialtitle { get { return ScriptLocalization.Get("tutorial/tutorialtitle"); } }
			public static global::System.String usegrowthhormone { get { return ScriptLocalization.Get("tutorial/usegrowthhormone"); } }
			public static global::System.String welcomeheader { get { return ScriptLocalization.Get("tutorial/welcomeheader"); } }
			public static global::System.String windowbreedfish { get { return ScriptLocalization.Get("tutorial/windowbreedfish"); } }
			public static global::System.String windowsummarize { get { return ScriptLocalization.Get("tutorial/windowsummarize"); } }
			public static global::System.String windowusegrowthhormone { get { return ScriptLocalization.Get("tutorial/windowusegrowthhormone"); } }
		}
		
		/// <summary>
		/// ui holds general interface terms. Several of its names also appear in other categories
		/// (supplies, species, magicfishdiscovered), where they read different terms.
		/// </summary>
		public static class ui
		{
			public static global::System.String attractions { get { return ScriptLocalization.Get("ui/attractions"); } }
			public static global::System.String breeding { get { return ScriptLocalization.Get("ui/breeding"); } }
			public static global::System.String breedingtank { get { return ScriptLocalization.Get("ui/breedingtank"); } }
			public static global::System.String clear { get { return ScriptLocalization.Get("ui/clear"); } }
			/// <summary>
			/// common, uncommon and rare are separate lookups under "ui/"; nothing in this class
			/// maps a rarity value to one of them.
			/// </summary>
			public static global::System.String common { get { return ScriptLocalization.Get("ui/common"); } }
			public static global::System.String dontshowagain { get { return ScriptLocalization.Get("ui/dontshowagain"); } }
			public static global::System.String facebooklogout { get { return ScriptLocalization.Get("ui/facebooklogout"); } }
			public static global::System.String facebookoverwrite { get { return ScriptLocalization.Get("ui/facebookoverwrite"); } }
			public static global::System.String hatching { get { return ScriptLocalization.Get("ui/hatching"); } }
			public static global::System.String magicfishdiscovered { get { return ScriptLocalization.Get("ui/magicfishdiscovered"); } }
			public static global::System.String myitems { get { return ScriptLocalization.Get("ui/myitems"); } }
			public static global::System.String mytanks { get { return ScriptLocalization.Get("ui/mytanks"); } }
			public static global::System.String newbreeds { get { return ScriptLocalization.Get("ui/newbreeds"); } }
			public static global::System.String offerwallbutton { get { return ScriptLocalization.Get("ui/offerwallbutton"); } }
			public static global::System.String overridekey { get { return ScriptLocalization.Get("ui/overridekey"); } }
			public static global::System.String pause { get { return ScriptLocalization.Get("ui/pause"); } }
			public static global::System.String pleasewait { get { return ScriptLocalization.Get("ui/pleasewait"); } }
			public static global::System.String rare { get { return ScriptLocalization.Get("ui/rare"); } }
			public static global::System.String ready { get { return ScriptLocalization.Get("ui/ready"); } }
			public static global::System.String repairattraction { get { return ScriptLocalization.Get("ui/repairattraction"); } }
			public static global::System.String resume { get { return ScriptLocalization.Get("ui/resume"); } }
			public static global::System.String savealreadyexists { get { return ScriptLocalization.Get("ui/savealreadyexists"); } }
			public static global::System.String sellfish { get { return ScriptLocalization.Get("ui/sellfish"); } }
			public static global::System.String species { get { return ScriptLocalization.Get("ui/species"); } }
			public static global::System.String supplies { get { return ScriptLocalization.Get("ui/supplies"); } }
			public static global::System.String timestopped { get { return ScriptLocalization.Get("ui/timestopped"); } }
			public static global::System.String uncommon { get { return ScriptLocalization.Get("ui/uncommon"); } }
			public static global::System.String unpause { get { return ScriptLocalization.Get("ui/unpause"); } }
			public static global::System.String use { get { return ScriptLocalization.Get("ui/use"); } }
			public static global::System.String warning { get { return ScriptLocalization.Get("ui/warning"); } }
			/// <summary>
			/// Nothing is cached between reads, so reading warningmagicfish twice makes two
			/// GetTermTranslation calls.
			/// </summary>
			public static global::System.String warningmagicfish { get { return ScriptLocalization.Get("ui/warningmagicfish"); } }
		}
	}
}
