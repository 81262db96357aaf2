using System;
using System.Collections;
using System.Globalization;

namespace Minonex.Lib.UI.I18N
{
	/// <summary>Message lookup behind every _("MSGID_…"): no string tables ship, so the id is the text.</summary>
	public class GlobalStrings
	{
		public static string GetString(string id)
		{
			return id;
		}
	}

	public interface IGlobalization
	{
		string _(string str);
	}

	/// <summary>Session keys of the user's culture.</summary>
	public class ResConsts
	{
		public const string Culture = "Culture";
		public const string CILetterCode = "CILetterCode";
	}

	public class Helper
	{
		/// <summary>The message id of an exception: its message.</summary>
		public static string GetLocalizedMessage(Exception ex)
		{
			return ex.Message;
		}
	}

	/// <summary>The languages the login offers (English only: no other string tables exist).</summary>
	public class Language
	{
		public static readonly Language INSTANCE = new Language();

		private static readonly string[] _names = { "English" };
		private static readonly string[] _cultures = { "en-US" };

		public string[] LanguageList
		{
			get { return (string[])_names.Clone(); }
		}

		public string GetDefaultLanguage()
		{
			return _names[0];
		}

		public string GetCILanguageName(string language)
		{
			int i = Array.IndexOf(_names, language);
			return _cultures[i < 0 ? 0 : i];
		}

		/// <summary>The language of a browser locale such as "en-US" or "en"; the default when none matches.</summary>
		public string GetLanguageByLocale(string locale)
		{
			for (int i = 0; i < _cultures.Length; i++)
			{
				if (string.Compare(_cultures[i], locale, true) == 0
					|| string.Compare(_cultures[i].Split('-')[0], locale.Split('-', ';')[0], true) == 0)
					return _names[i];
			}
			return GetDefaultLanguage();
		}
	}
}
