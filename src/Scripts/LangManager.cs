/*
 * Serves localized texts, fonts and font size factors for the current language from per-language
 * JSON files in Resources. The data is loaded once, by LoadData or lazily on the first lookup,
 * into a dictionary keyed by language; languages with no file are skipped. Text lookup falls back
 * from the current language to English, then to the element's own name. ChangeLanguage stores the
 * choice in the user options and raises OnLanguageChanged.
 */
using System;
using System.Collections.Generic;
using JsonObject;
using UnityEngine;

public static class LangManager
{
    private const string TEXTS_PATH = "Lang/";
    private const string FONT_KEY = "font";
    private const string FONT_SIZE_FACTOR_KEY = "font_size_factor";
    private const string TEXTS_KEY = "texts";
    private const LangType DEFAULT_LANGUAGE = LangType.EN;

    /// <summary>
    /// Stays null until LoadData runs; GetLanguageData checks this to load on demand.
    /// </summary>
    private static Dictionary<LangType, JSON> _languages;
    private static readonly Dictionary<string, tk2dFontData> _fonts = new Dictionary<string, tk2dFontData>();

    public static event Action OnLanguageChanged;

    public static LangType CurrentLanguage = DEFAULT_LANGUAGE;

    public static void LoadData()
    {
        _languages = new Dictionary<LangType, JSON>();
        foreach (LangType language in Enum.GetValues(typeof(LangType)))
        {
            // Files are found by the enum name under Lang/, e.g. LangType.RU loads Lang/RU.
            TextAsset file = Resources.Load<TextAsset>(TEXTS_PATH + language);
            if (file != null)
            {
                _languages[language] = new JSON(file.text);
            }
        }
    }

    // Shows the texts in the language from now on and keeps the choice in the user's options.
    public static void ChangeLanguage(LangType language)
    {
        CurrentLanguage = language;
        // Options are saved only when they exist and the language differs; the event fires either
        // way.
        if (UserDataHolder.Options != null && UserDataHolder.Options.Language != language)
        {
            UserDataHolder.Options.Language = language;
            UserDataHolder.SaveOptions();
        }

        Debug.Log("LangManager: language " + language);
        if (OnLanguageChanged != null)
        {
            OnLanguageChanged();
        }
    }

    public static LangType GetCurrentLanguage()
    {
        return CurrentLanguage;
    }

    public static string GetText(LangElement element)
    {
        string key = element.ToString();
        JSON texts = GetLanguageData(CurrentLanguage).ToJSON(TEXTS_KEY);
        // A key missing in the current language is looked up in the default language's texts.
        if (texts[key] == null)
        {
            texts = GetLanguageData(DEFAULT_LANGUAGE).ToJSON(TEXTS_KEY);
        }

        // If English lacks it too, the element name itself is returned, e.g.
        // FailedPurchaseWindowMessage1.
        return texts[key] != null ? texts.ToString(key) : key;
    }

    public static string GetCurrentLanguageISO()
    {
        return GetLanguageISO(CurrentLanguage);
    }

    public static string GetLanguageISO(LangType language)
    {
        // Any language not listed here, English included, maps to en.
        switch (language)
        {
            case LangType.RU:
                return "ru";
            case LangType.CN:
                return "zh";
            case LangType.PT:
                return "pt";
            case LangType.IT:
                return "it";
            case LangType.ES:
                return "es";
            case LangType.TR:
                return "tr";
            case LangType.KR:
                return "ko";
            case LangType.JP:
                return "ja";
            case LangType.FR:
                return "fr";
            case LangType.DE:
                return "de";
            case LangType.AR:
                return "ar";
            default:
                return "en";
        }
    }

    // The font of the current language: one font data object for each font name, kept through scene loads.
    public static tk2dFontData GetCurrentFont()
    {
        string fontName = GetLanguageData(CurrentLanguage).ToString(FONT_KEY);
        tk2dFontData font;
        // A cached font whose game object was destroyed compares equal to null under Unity's
        // check, so it is created again.
        if (!_fonts.TryGetValue(fontName, out font) || font == null)
        {
            var fontObject = new GameObject(fontName);
            UnityEngine.Object.DontDestroyOnLoad(fontObject);
            font = fontObject.AddComponent<tk2dFontData>();
            font.material = new Material(Shader.Find("tk2d/BlendVertexColor")) { name = fontName };
            _fonts[fontName] = font;
        }

        return font;
    }

    public static float GetCurrentFontSizeFactor()
    {
        JSON data = GetLanguageData(CurrentLanguage);
        // A language with no font_size_factor entry uses 1.
        return data[FONT_SIZE_FACTOR_KEY] != null ? data.ToFloat(FONT_SIZE_FACTOR_KEY) : 1f;
    }

    private static JSON GetLanguageData(LangType language)
    {
        if (_languages == null)
        {
            LoadData();
        }

        JSON data;
        // A language with no loaded file uses the English data; if English is missing too, an
        // empty JSON object is returned.
        if (_languages.TryGetValue(language, out data) || _languages.TryGetValue(DEFAULT_LANGUAGE, out data))
        {
            return data;
        }

        return new JSON();
    }
}
