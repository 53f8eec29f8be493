/*
 * Loads every language's strings from one XML asset into a language-to-symbol table and resolves
 * {symbol} placeholders against the static CurrentLanguage. A language change sets CurrentLanguage
 * first and then sends OnLanguageChanged to each listener, so receivers such as LocalizedText read
 * the new language through GetString. Initialize should run once, since a second load would add
 * the same language ids again and throw.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using SBS.XML;
using System;

[AddComponentMenu("SBS/Localizations")]
public class LocalizationsManager : global::Manager<LocalizationsManager> {

	public TextAsset Xml;
	
	// List of gameobjects to send message "OnLanguageChanged(string lang)" on change language
	public List<GameObject> Listeners = new List<GameObject>();
	
    private Dictionary<string, Dictionary<string, string>> m_kStringsHash = new Dictionary<string, Dictionary<string, string>>();

	public static string CurrentLanguage = "en";
   
	public static string ForcedLang = null;

	public void Initialize() 
	{
		LoadXML();
		ChangeLanguage(CurrentLanguage);
	}
	
	private void LoadXML()
	{
        XMLReader Reader = new XMLReader();
        // The first child of the document root holds one element per language, keyed by its "id"
        // attribute; each child of a language maps its tag name to its character data, and a
        // repeated id or tag makes Dictionary.Add throw.
        XMLNode XMLDict = (XMLNode)Reader.read(Xml.text).children[0];
		        
        foreach (XMLNode Lang in XMLDict.children)
        {
            Dictionary<string, string> Strings = new Dictionary<string, string>();
            foreach (XMLNode Symbol in Lang.children)
            {
                Strings.Add(Symbol.tagName, Symbol.cdata);
            }

            m_kStringsHash.Add(Lang.attributes["id"], Strings);
        }
	}
	
	public string FindSymbol(string lang, string strID)
	{
        Dictionary<string,string> Symbols;
        if ( m_kStringsHash.TryGetValue(lang, out Symbols) && Symbols.ContainsKey(strID))
        {            
            return Symbols[strID];
        }

        // Returns empty symbol if nothing found
        return string.Empty;
	}

    public string FindSymbol(string strID)
    {
        Dictionary<string, string> Symbols;
        if (m_kStringsHash.TryGetValue(CurrentLanguage, out Symbols) && Symbols.ContainsKey(strID))
        {
            return Symbols[strID];
        }

        // Returns empty symbol if nothing found
        return string.Empty;
    }

    public string GetString(string strSymbol)
    {
        if (strSymbol == null)
        {
            return "NO_SYMBOL";
        }

    	// Each {name} without inner braces is replaced by its translation, and unknown names keep
    	// their braces: with play="Jouer", "{play} now" becomes "Jouer now" while "{missing}"
    	// stays as it is.
    	Regex RE = new Regex("{([^{}]*)}");
        return RE.Replace(strSymbol, match => {
            var symbol = FindSymbol(match.Value.Trim('{', '}'));
            return symbol.Length > 0 ? symbol : match.Value;
        });
	}

    public void ForceChangeLanguage(string strLang)
    {
        // Unlike ChangeLanguage, this does not apply ForcedLang.
        CurrentLanguage = strLang;

        foreach (GameObject Listener in Listeners)
        {
            // Broadcast Message
            Listener.SendMessage("OnLanguageChanged", strLang, SendMessageOptions.DontRequireReceiver);
        }       
    }

    public void ChangeLanguage(string strLang)
    {
        CurrentLanguage = strLang;

        // When ForcedLang is set, it replaces the requested language before the broadcast.
        if (ForcedLang != null)
        {
            CurrentLanguage = ForcedLang;
        }

    	foreach (GameObject Listener in Listeners)
    	{
            // Broadcast Message
    	    Listener.SendMessage("OnLanguageChanged", CurrentLanguage, SendMessageOptions.DontRequireReceiver);
		}		
	}
}


public class LocalizedText
{
    private UITextField m_pTextField;
    private string m_strText;

    public LocalizedText(UITextField pTextField, string strText)
    {
        m_strText = strText;
        m_pTextField = pTextField;
        m_pTextField.text = Manager<LocalizationsManager>.Get().GetString(strText);
    }

    public void OnLanguageChanged(string lang)
    {
        // GetString reads the static CurrentLanguage, which both change methods assign before
        // broadcasting, so the refresh sees the new language.
        m_pTextField.text  = Manager<LocalizationsManager>.Get().GetString(m_strText);
    }
}
