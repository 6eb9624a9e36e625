/*
 * Looks up localized strings by key in Translations, which Awake creates empty for other code to
 * fill. GetTranslation turns escaped line breaks in a stored value into real ones. For a missing
 * key it logs a warning and falls back to built-in English for three keys, or to an empty string
 * for any other key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Translation : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static Translation SP;

	public string CultureIdent { get; set; }

	public Dictionary<string, string> Translations { get; set; }

	public string GetTranslation(string key)
	{
		string value = string.Empty;
		// A null key makes ContainsKey throw ArgumentNullException.
		if (Translations.ContainsKey(key))
		{
			// This replaces the four characters backslash, r, backslash, n with an actual carriage
			// return and line feed.
			value = this.Translations[key].Replace("\\r\\n", "\r\n");
		}
		else
		{
			Debug.LogWarning("No translation for Key " + key);
			// These fallbacks keep basic warning and connection error text readable when the
			// dictionary lacks those keys.
			if(key.Equals("WARNING"))
			{
				value = "Warning";
			}
			else if(key.Equals("BUTTON_RESTART"))
			{
				value = "Restart";
			}
			else if(key.Equals("CONNECTION_ERROR"))
			{
				value = "Connection error. Please check your internet connection.";
			}
			else
			{
				value = string.Empty;
			}
		}
		return value;
	}

	/// <summary>
	/// The first instance becomes SP, and CultureIdent starts as an empty string.
	/// </summary>
	private void Awake()
	{
		if (Translation.SP == null)
		{
			Translation.SP = this;
		}
		this.CultureIdent = string.Empty;
		this.Translations = new Dictionary<string, string>();
	}
}
