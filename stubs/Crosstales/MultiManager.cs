// Stand-in for Crosstales Bad Word Filter: checks text against a small built-in word list and simple domain, capitals and punctuation rules.
using System.Text.RegularExpressions;
using Crosstales.BadWord.Model.Enum;

namespace Crosstales.BadWord.Model.Enum
{
	[System.Flags]
	public enum ManagerMask
	{
		None = 0,
		Domain = 1,
		BadWord = 2,
		Capitalization = 4,
		Punctuation = 8,
		All = Domain | BadWord | Capitalization | Punctuation
	}
}

namespace Crosstales.BadWord
{
	public static class MultiManager
	{
		static readonly string[] words =
		{
			"anal", "anus", "arse", "arsehole", "ass", "asshole", "bastard", "bitch", "bollocks", "boner", "bullshit",
			"clit", "cock", "cocksucker", "cum", "cunt", "dick", "dickhead", "dildo", "fag", "faggot", "fuck", "fucker",
			"fucking", "motherfucker", "nazi", "nigga", "nigger", "penis", "piss", "porn", "pussy", "rape", "retard",
			"shit", "slut", "twat", "vagina", "wank", "wanker", "whore"
		};

		static readonly Regex badWord = new Regex(@"\b(" + string.Join("|", words) + @")\b", RegexOptions.IgnoreCase);
		static readonly Regex domain = new Regex(@"\b[\w-]+\.(com|net|org|info|biz|io|de|uk|ru|cn|xyz|me|tv)\b", RegexOptions.IgnoreCase);
		static readonly Regex capitals = new Regex(@"\p{Lu}{4,}");
		static readonly Regex punctuation = new Regex(@"[!?.,;:]{4,}");

		public static bool Contains(string text, ManagerMask sourceMask = ManagerMask.All)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			return (sourceMask.HasFlag(ManagerMask.BadWord) && badWord.IsMatch(text))
				|| (sourceMask.HasFlag(ManagerMask.Domain) && domain.IsMatch(text))
				|| (sourceMask.HasFlag(ManagerMask.Capitalization) && capitals.IsMatch(text))
				|| (sourceMask.HasFlag(ManagerMask.Punctuation) && punctuation.IsMatch(text));
		}
	}
}
