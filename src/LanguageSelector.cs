/*
 * Picks a language from a forced override or the Application.srcValue query and drives a flag
 * display whose two-character-named children are shown one at a time. Initialize must run after
 * the LocalizationsManager has loaded its strings, because it looks up a "play" symbol in the
 * embedded language. It must also run with a type other than NONE before SetupButton, which needs
 * the FlagStates object. Flag clicks either toggle between "en" and the embedded language or open
 * PopupLanguage, which calls SetupButton.
 */
using SBS.XML;
using System;

using UnityEngine;

[RequireComponent(typeof(LocalizationsManager), typeof(LocalizationUtils))]
public class LanguageSelector : MonoBehaviour
{
    public enum Type
    {
        NONE,
        SWITCH,
        POPUP, 
    }

    public Type SelectorType;

    private LocalizationsManager m_pLocalizationManager;
    private GameObject m_pFlagStates;

    private string embeddedLanguage;
    private string defaultLanguage;

    public string EmbeddedLanguage
    {
        get
        {
            string returnValue;
            if (LocalizationsManager.ForcedLang != null)
            {
                returnValue = LocalizationsManager.ForcedLang;
            }
            else {
                returnValue = GetEmbeddedLanguage();
            }

            return returnValue;
        }
    }    
    
    public string DefaultLanguage
    {
        get
        {
            string returnValue = defaultLanguage;
            if (LocalizationsManager.ForcedLang != null)
            {
                returnValue = LocalizationsManager.ForcedLang;
            }

            return returnValue;
        }
    }

    private string GetEmbeddedLanguage()
    {
        // Reads the query after the first '?'; the first parameter starting with talbeza_lang or
        // mc_lang wins, so "?mc_lang=fr&x=1" gives "fr".
        string[] tokens = Application.srcValue.Split('?');
        if (tokens.Length > 1)
        {
            string[] prms = tokens[1].Split('&');

            foreach (string prm in prms)
            {
                if (prm.StartsWith("talbeza_lang") || prm.StartsWith("mc_lang"))//mc_lang mode!
                {
                    string[] lang_prm = prm.Split('=');
                    // A parameter with no '=' gives "en", and the value is URL-unescaped; because
                    // matching is by prefix, a longer name with the same start also matches.
                    return lang_prm.Length > 1 ? WWW.UnEscapeURL(lang_prm[1]) : "en";
                }
            }

        }

        return "en"; //doesn't mean: not found... can mean: defaut (english) 
    }

    public void Initialize()
    {
        m_pLocalizationManager = Manager<LocalizationsManager>.Get();
                
        embeddedLanguage = EmbeddedLanguage;

        defaultLanguage = EmbeddedLanguage;
        string playSymbol = Manager<LocalizationsManager>.Get().FindSymbol(embeddedLanguage, "play");

        // An empty result means either the language or the key is missing, so a language without a
        // "play" string falls back to "en".
        if (playSymbol.Length <= 0)
        {
            defaultLanguage = "en";
        }

        if (SelectorType == Type.NONE)
        {
            return;
        }

        m_pFlagStates = GameObject.Find("FlagStates");

        // The "en" flag is shown at start in either branch.
        if (defaultLanguage == "en")
        {
            SetupButton(defaultLanguage);
        }
        else
        {
            SetupButton("en");
        }
    }
    
    private void OnFlagClick(Button kButton)
    {
        if (SelectorType == Type.NONE)
        {
            return;
        }

        // While the language popup is open, a flag click only closes it.
        if (Manager<UIManager2>.Get().IsPopupInStack("PopupLanguage"))
        {
            Manager<UIManager2>.Get().PopPopup();
            return;
        }

        if ( SelectorType == Type.SWITCH )
        {
            // The flag shown is the language the next click switches to: from a non-"en" language
            // the click switches to "en" and shows the embedded flag, and from "en" it does the
            // reverse.
            if (LocalizationsManager.CurrentLanguage != "en")
            {
                SetupButton(EmbeddedLanguage);
                m_pLocalizationManager.ForceChangeLanguage("en");
            }
            else
            {
                SetupButton("en");
                m_pLocalizationManager.ForceChangeLanguage(EmbeddedLanguage);
            }
        }
        else if ( SelectorType == Type.POPUP )
        {
            Manager<UIManager2>.Get().PushPopup("PopupLanguage");
        }
    }

    public void SetupButton(string strLang)
    {
        foreach (Transform child in m_pFlagStates.transform)
        {
            // Only children with two-character names count as flags, and only the one named
            // strLang keeps its renderer enabled.
            if (child.gameObject.name.Length != 2) continue;
            child.gameObject.renderer.enabled = child.gameObject.name == strLang;
        }
    }
}
