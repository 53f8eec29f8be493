/*
 * Keeps one LocalizedText per text field, so every registered field can be translated again when
 * the language changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationUtils : MonoBehaviour
{
    private Dictionary<UITextField, LocalizedText> m_kLocalizedTextsHash;

	void Awake ()
	{
        m_kLocalizedTextsHash = new Dictionary<UITextField, LocalizedText>();
	}

    public void TranslateText(UITextField pTextField, string strSymbol)
    {
        if (pTextField == null)
        {
            return;
        }
               
        // Translating a field again replaces its entry, so only its latest symbol is refreshed
        // later.
        if (m_kLocalizedTextsHash.ContainsKey(pTextField))
        {
            m_kLocalizedTextsHash[pTextField] = new LocalizedText(pTextField,strSymbol);
        }
        else
        {
            m_kLocalizedTextsHash.Add(pTextField,new LocalizedText(pTextField,strSymbol));
        }
    }	
	
	/// <summary>
	/// Each LocalizedText resolves its own stored symbol again; strLang is only passed along.
	/// </summary>
	public void OnLanguageChanged(string strLang)
	{
	    foreach (KeyValuePair<UITextField, LocalizedText> Localized in m_kLocalizedTextsHash)
	    {
            if (Localized.Value != null)
            {
                Localized.Value.OnLanguageChanged(strLang);
            }
	    }
	}
}
