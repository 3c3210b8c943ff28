/*
 * Holds the current language and a table of localized strings keyed by description code. Init
 * picks the language from the saved preference or the system language, LoadLocalDescriptionData
 * fills the table, GetDescription reads it, and ReloadLang switches the language and refreshes
 * every DescriptionLoader.
 */
using System;
using System.Collections;
using UnityEngine;

public class Locale
{
    public enum Lang { RU, EN }

    /// <summary>
    /// Starts as RU, the enum's first value, until Init or SetLocale changes it.
    /// </summary>
    public static Lang currentLanguage { get; private set; }

    static Hashtable m_descriptions = new Hashtable();

    public static void Init()
    {
        string code = PlayerPrefs.GetString("Lang", null);
        if (string.IsNullOrEmpty(code))
        {
            // With nothing saved, Russian maps to RU and any other system language to EN, and the
            // choice is saved so later starts read it back.
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case SystemLanguage.Russian:
                    SetLocale(Lang.RU);
                    PlayerPrefs.SetString("Lang", "RU");
                    break;
                case SystemLanguage.English:
                default:
                    SetLocale(Lang.EN);
                    PlayerPrefs.SetString("Lang", "EN");
                    break;
            }
            PlayerPrefs.Save();
        }
        else
        {
            // A saved code other than RU or EN leaves the language unchanged.
            switch (code)
            {
                case "RU":
                    SetLocale(Lang.RU);
                    break;
                case "EN":
                    SetLocale(Lang.EN);
                    break;
            }
        }
    }

    public static void SetLocale(Lang inputLanguage)
    {
        currentLanguage = inputLanguage;

    }

    public static void LoadLocalDescriptionData(DescriptionsData inputDescriptionData)
    {
        m_descriptions = new Hashtable();
        foreach (var desc in inputDescriptionData.descriptions)
        {
            // Hashtable.Add throws on a repeated key, so each descriptionCode in the data must be
            // unique.
            m_descriptions.Add(desc.descriptionCode, desc);
        }
    }

    public static string GetDescription(string descriptionCode)
    {
        // The code itself is the fallback when it is unknown or has no item whose language equals
        // the enum name, such as "EN".
        string description = descriptionCode;

        if (m_descriptions.Contains(descriptionCode))
        {
            Description rootDescriptionItem = (Description)m_descriptions[descriptionCode];

            foreach (var item in rootDescriptionItem.descriptionItems)
            {
                if (item.language == currentLanguage.ToString())
                {
                    description = item.descriptionItem;
                    break;
                }
            }

            return description;
        }
        else
        {
            return descriptionCode;
        }
    }

    public static void ReloadLang(Lang lng)
    {
        currentLanguage = lng;
        // FindObjectsOfTypeAll also returns inactive loaders, so hidden UI is refreshed too.
        var localizedItems = Resources.FindObjectsOfTypeAll<DescriptionLoader>();
        for (int i = 0; i < localizedItems.Length; i++)
        {
            localizedItems[i].Init();
        }
    }
}
