/*
 * Popup announcing unlocked game modes and characters. SetUnlockType stages a localized mode
 * message and SetPlayerUnlocked consumes it, so the mode call has to come first for both to be
 * combined. Update pops the popup once its animation reaches the end.
 */
using UnityEngine;

public class PopupUnlock : MonoBehaviour
{
    public enum UnlockType
    {
        PRO_UNLOCKED,
        HELL_UNLOCKED,
        TIMEATTACK_UNLOCKED,
        TRUEHELL_UNLOCKED,
        CHAR_UNLOCKED
    }
	
	public UITextField TextFieldMode;
	public UITextField TextFieldChar;
	public UITextField TextFieldBoth;
	
	Animation m_pAnimation;
	/// <summary>
	/// Set by SetUnlockType for any mode unlock, then read and cleared by SetPlayerUnlocked.
	/// </summary>
	bool m_bUnlockedMode = false;
	string m_strUnlockedMode = string.Empty;
	
	void Awake()
	{
		m_pAnimation = GetComponentInChildren<Animation>();
	}
	
	public void SetUnlockType(UnlockType eType)
	{
		GameAudioManager.Instance.PlaySound("popup");
		// A character unlock only plays the sound, leaving the mode flag and the text fields
		// unchanged.
		if(eType == UnlockType.CHAR_UNLOCKED)
		{			
			return;
		}
		GameManager pManager = Manager<GameManager>.Get();
		if(eType == UnlockType.PRO_UNLOCKED)
		{			
			m_strUnlockedMode = pManager.localizationsManager.GetString("{unlocked_pro}");
		}
		else if(eType == UnlockType.HELL_UNLOCKED)
		{			
			m_strUnlockedMode = pManager.localizationsManager.GetString("{unlocked_hell}");
		}
		else if(eType == UnlockType.TRUEHELL_UNLOCKED)
		{			
			m_strUnlockedMode = pManager.localizationsManager.GetString("{unlocked_truehell}");
		}
		else if(eType == UnlockType.TIMEATTACK_UNLOCKED)
		{			
			m_strUnlockedMode = pManager.localizationsManager.GetString("{unlocked_timeattack}");
		}
		// The character and combined fields are emptied here; TextFieldMode is written later by
		// SetPlayerUnlocked.
		TextFieldChar.text = string.Empty;
		TextFieldBoth.text = string.Empty;
		m_bUnlockedMode = true;
	}
	
	public void SetPlayerUnlocked(int iPlayer)
	{		
		GameManager pManager = Manager<GameManager>.Get();
		// Any positive player index counts as a character unlock.
		bool hasPlayerUnlocked = iPlayer > 0;					
		// Two newlines separate the mode text from the character text when both exist; for example
		// PRO plus player 2 puts the pro message, a blank line, then the character message into
		// TextFieldBoth.
		string strNewLines = (m_strUnlockedMode == string.Empty)? string.Empty:"\n\n";
		
		if(hasPlayerUnlocked && m_bUnlockedMode)
		{
			TextFieldBoth.text = m_strUnlockedMode + strNewLines + pManager.localizationsManager.GetString("{unlocked_character}");
			TextFieldMode.text = string.Empty;
			TextFieldChar.text = string.Empty;
			Debug.Log("UNLOCKED BOTH");
		}else
		{
			Debug.Log("UNLOCKED only one ");
			TextFieldBoth.text = string.Empty;
			
			// With a single unlock, only the matching field gets text and the other fields are
			// emptied.
			if(!m_bUnlockedMode)
			{
				TextFieldMode.text = string.Empty;
			}else
			{
				TextFieldMode.text = m_strUnlockedMode;
			}
			
			if(!hasPlayerUnlocked)
			{
				TextFieldChar.text = string.Empty;
			}else
			{
				pManager.Localization.TranslateText(TextFieldChar, "{unlocked_character}");
			}
		}
		// The mode string and flag are cleared after use, so a reused popup starts afresh.
		m_strUnlockedMode = string.Empty;
		m_bUnlockedMode = false;
	}
	
	void Update()
	{		
		// When the unlock animation reaches its end, the popup is popped and the state rewound, so
		// a later show starts from the beginning instead of popping at once.
		if(m_pAnimation["PopupUnlockAnimation"].normalizedTime >= 1.0f)
		{			
			Manager<UIManager2>.Get().PopPopup();
			m_pAnimation["PopupUnlockAnimation"].normalizedTime = 0.0f;
		}
	}
};
