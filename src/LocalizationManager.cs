/*
 * Keeps the current language and its parsed Translation as static state. Setting CurrentLanguage
 * reads that language's section from the JSON resource Localization/Localization and parses it. It
 * then translates every registered LocalizableText again. An unsupported code falls back to "en".
 * GetText loads the fallback language on demand if nothing has been loaded yet, and returns the
 * key itself when there is no entry for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class LocalizationManager
{
	public static readonly string[] SupportedLanguages = { "cs", "de", "en", "es", "fr", "it", "pl", "pt", "ru", "tr" };
	private static readonly string _fallbackLanguage = "en";
	private static string _currentLanguage = "en";

	private static readonly HashSet<LocalizableText> _localizableTextComponents = new HashSet<LocalizableText>();
    private static Translation _currentTranslation;

    public static string CurrentLanguage
	{
		get
		{
			return _currentLanguage;
		}
		set
		{
			// Also reloads when nothing is loaded yet, so assigning "en" at startup still loads
			// even though it is already the current value.
			if (_currentLanguage != value || _currentTranslation == null)
			{
				if (!SupportedLanguages.Contains(value))
				{
					// The setter calls itself with "en", which is in the supported list, so the
					// call does not repeat.
					CurrentLanguage = _fallbackLanguage;
					return;
				}
				_currentLanguage = value;

				_currentTranslation = new Translation();
				_currentTranslation.Parse(GetTranslationText());

				foreach (LocalizableText localizableText in _localizableTextComponents)
				{
					localizableText.Translate();
				}
			}
		}
	}

	public static void Initialize()
	{
		CurrentLanguage = FindLocalChain();
	}

	public static string FindLocalChain()
	{
		string local = "en";
		// Any system language not listed here maps to "en".
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Czech:
				local = "cs";
				break;
			case SystemLanguage.German:
				local = "de";
				break;
			case SystemLanguage.English:
				local = "en";
				break;
			case SystemLanguage.Spanish:
				local = "es";
				break;
			case SystemLanguage.French:
				local = "fr";
				break;
			case SystemLanguage.Italian:
				local = "it";
				break;
			case SystemLanguage.Polish:
				local = "pl";
				break;
			case SystemLanguage.Portuguese:
				local = "pt";
				break;
			case SystemLanguage.Russian:
				local = "ru";
				break;
			case SystemLanguage.Turkish:
				local = "tr";
				break;
		}

		return local;
	}

    public static string GetText(string ids)
	{
		if (string.IsNullOrEmpty(ids))
		{
			return string.Empty;
		}
		if (_currentTranslation == null)
		{
			CurrentLanguage = _fallbackLanguage;
		}
		if (_currentTranslation != null)
		{
			return _currentTranslation.GetTranslation(ids);
		}
		return ids;
	}

    public static string GetText(string ids, params object[] parameters)
    {
        // Formats the translated template, so a template "Win {0}" with the argument 3 gives "Win
        // 3".
        return string.Format(GetText(ids), parameters);
    }

	public static string GetTranslationText()
	{
		TextAsset languagesJson = Resources.Load<TextAsset>(Path.Combine("Localization", "Localization"));
		if (languagesJson == null)
		{
			return null;
		}
		// The resource is a JSON object with one property per language code. The value of the
		// first property whose name matches the current language becomes the text that Translation
		// parses.
		JObject jsonObject = JObject.Parse(languagesJson.text);
		foreach (JProperty property in jsonObject.Children<JProperty>())
		{
			if (property != null && property.Name == _currentLanguage)
			{
				return property.Value.ToString();
			}
		}

		return null;
	}

    public static void AddLocalizableTextComponent(LocalizableText localizableText)
	{
		// A HashSet, so registering the same component twice has no effect.
		_localizableTextComponents.Add(localizableText);
	}

    public static void RemoveLocalizableTextComponent(LocalizableText localizableText)
	{
		_localizableTextComponents.Remove(localizableText);
	}
}
