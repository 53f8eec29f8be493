/*
 * Holds the player's progress in static fields shared by the whole game: mode unlock flags and
 * whether each unlock has been shown, per-mode total scores, the current scene, which of six
 * characters are unlocked and which one is selected. Load copies each value from PlayerPrefs,
 * mostly falling back to the field's current value when a key is missing. Save writes the same
 * keys back and flushes them with PlayerPrefs.Save. Reset restores defaults in memory only, so a
 * Save must follow before storage matches. It leaves the scores and current scene as they are.
 */
using UnityEngine;

public class PlayerData
{
	static public int EASY_TARGETSCORE = 700;
	static public int PRO_TARGETSCORE = 1000;
	static public int HELL_TARGETSCORE = 1500;
	static public int TIMEATTACK_TARGETSCORE = 2000;
	
	static public int PLAYER4_TARGETSHOTS = 5;
	static public int PLAYER5_TARGETSHOTS = 10;
	
	/// <summary>
	/// Saved as 1 or 0 and read back as true only when the stored int is above zero.
	/// </summary>
	static public bool HasPlayedTimeAttack = false;
	static public bool HasPlayedTrueHell = false;
	static public bool firstPlay = true;
	static public bool proUnlockedShown = false;
	static public bool hellUnlockedShown = false;
	static public bool trueHellUnlockedShown = false;
	static public bool timeAttackUnlockedShown = false;
	
	/// <summary>
	/// Stored as int and written to PlayerPrefs as is; the query methods treat any value above zero
	/// as set, so a saved 2 still reads as unlocked.
	/// </summary>
	static public int firstTutorialShown = 0;
	static public int proUnlocked = 0;
	static public int hellUnlocked = 0;
	static public int trueHellUnlocked = 0;
	static public int timeAttackUnlocked = 0;
	
	/// <summary>
	/// Saved and loaded under the key "cl"; nothing here checks its range.
	/// </summary>
	static public int currentScene;
	
	static public int easyTotalScore;
	static public int proTotalScore;
	static public int hellTotalScore;
	static public int trueHellTotalScore;
	static public int timeAttackTotalScore;
	
	static public int playerId = 0;
	/// <summary>
	/// One slot per character id, 0 to 5, where 1 means unlocked; slot 0 starts unlocked and Load
	/// forces it back to 1 whatever was saved.
	/// </summary>
	static public int[] playersUnlocked = { 1, 0, 0, 0, 0, 0 };
	
	static public int GetEasyTotalScore() { return easyTotalScore; }
	static public int GetProTotalScore() { return proTotalScore; }
	static public int GetHellTotalScore() { return hellTotalScore; }
	static public int GetTimeAttackTotalScore() { return timeAttackTotalScore; }
	static public int GetTrueHellTotalScore() { return trueHellTotalScore; }
	
	static public void SetEasyTotalScore(int newTotalScore) { easyTotalScore = newTotalScore; }
	static public void SetProTotalScore(int newTotalScore) { proTotalScore = newTotalScore; }
	static public void SetHellTotalScore(int newTotalScore) { hellTotalScore = newTotalScore; }
	static public void SetTimeAttackTotalScore(int newTotalScore) { timeAttackTotalScore = newTotalScore; }
	static public void SetTrueHellTotalScore(int newTotalScore) { trueHellTotalScore = newTotalScore; }
	
	static public int GetCurrentScene() { return currentScene; }
	static public void SetCurrentScene(int _level) { currentScene = _level; }

    static public bool ProUnlocked() { return (proUnlocked > 0); }
    static public bool HellUnlocked() { return (hellUnlocked > 0); }
	static public bool TrueHellUnlocked() { return (trueHellUnlocked > 0); }
    static public bool TimeAttackUnlocked() { return (timeAttackUnlocked > 0); }

    /// <summary>
    /// Sets the flag and clears the matching Shown flag, so after an unlock the Shown flag reads
    /// false until other code sets it; neither change reaches storage until Save runs.
    /// </summary>
    static public void UnlockPro()
    {
        proUnlocked = 1;
        proUnlockedShown = false;
    }
    static public void UnlockHell()
    {
        hellUnlocked = 1;
        hellUnlockedShown = false;
    }
	static public void UnlockTrueHell()
    {
        trueHellUnlocked = 1;
        trueHellUnlockedShown = false;
    }
    static public void UnlockTimeAttack()
    {
        timeAttackUnlocked = 1;
        timeAttackUnlockedShown = false;
    }

    /// <summary>
    /// Throws IndexOutOfRangeException for an id outside 0 to playersUnlocked.Length - 1, and
    /// UnlockPlayer does the same.
    /// </summary>
    static public bool PlayerUnlocked( int id)    {
		return playersUnlocked[id] > 0;	}
		
    static public void UnlockPlayer(int id)
    {
        playersUnlocked[id] = 1;
    }

    static public bool FirstTutorialShown() { return firstTutorialShown > 0; }
    static public void SetFirstTutorialShown() { firstTutorialShown = 1; }

    static public void Reset()
    {
        // Reset variables !
        proUnlocked = 0;
        hellUnlocked = 0;
		trueHellUnlocked = 0;
        timeAttackUnlocked = 0;
		HasPlayedTimeAttack = false;
		HasPlayedTrueHell = false;
        firstPlay = true;
        proUnlockedShown = false;
        hellUnlockedShown = false;
		trueHellUnlockedShown = false;
        timeAttackUnlockedShown = false;
        playerId = 0;
        // A new array rather than zeroing in place, so the length goes back to six; any reference
        // held to the old array keeps its old values.
        playersUnlocked = new int[] { 1, 0, 0, 0, 0, 0 };

        firstTutorialShown = 0;
    }

	
    static public void Load()
    {
        // Each default is the field's value at call time, so a missing key keeps whatever is in
        // memory; calling Reset before Load gives the initial defaults on a device with no save
        // data.
        proUnlocked         = PlayerPrefs.GetInt("pro", proUnlocked);
        hellUnlocked        = PlayerPrefs.GetInt("hell", hellUnlocked);
		trueHellUnlocked	= PlayerPrefs.GetInt("truehell", trueHellUnlocked);
        timeAttackUnlocked  = PlayerPrefs.GetInt("timeAttack", timeAttackUnlocked);
		// These two pass no default, so a missing key gives 0 and the flag becomes false whatever
		// its value in memory.
		HasPlayedTimeAttack	= PlayerPrefs.GetInt ("HasPlayedTimeAttack") > 0;
		HasPlayedTrueHell	= PlayerPrefs.GetInt ("HasPlayedTrueHell") > 0;

        // A missing key gives 1, so on a device with no save data firstPlay loads as true, like
        // its initializer and Reset.
        firstPlay = PlayerPrefs.GetInt("firstPlay", 1 ) > 0;
        // The Shown flags likewise fall back to false rather than to the in-memory value.
        proUnlockedShown = (PlayerPrefs.GetInt("pro_unlockshown", 0) > 0);
        hellUnlockedShown = (PlayerPrefs.GetInt("hell_unlockshown", 0) > 0);
        timeAttackUnlockedShown = (PlayerPrefs.GetInt("timeAttack_unlockshown", 0) > 0);
		trueHellUnlockedShown = (PlayerPrefs.GetInt("truehell_unlockshown", 0) > 0);

        currentScene        = PlayerPrefs.GetInt("cl", currentScene);

        easyTotalScore      = PlayerPrefs.GetInt("easy_ts", easyTotalScore);
        proTotalScore       = PlayerPrefs.GetInt("pro_ts", proTotalScore );
        hellTotalScore      = PlayerPrefs.GetInt("hell_ts", hellTotalScore );
		trueHellTotalScore	= PlayerPrefs.GetInt ("truehell_ts", trueHellTotalScore );
        timeAttackTotalScore       = PlayerPrefs.GetInt("timeAttack_ts", timeAttackTotalScore );
	
		// Reads player_0 to player_5 with default 0, so a character unlocked in memory but never
		// saved is locked again by Load.
		for (int i = 0; i < playersUnlocked.Length; ++i)
			playersUnlocked[i] = PlayerPrefs.GetInt("player_" + i, 0);
		
		playersUnlocked[0] = 1; // always unlock the first player !! hehehe
		// current selected player !
        playerId            = PlayerPrefs.GetInt("playerId", 0 );

        firstTutorialShown = PlayerPrefs.GetInt("firstTutorialShown", firstTutorialShown );

        Debug.Log("proUnlocked " + proUnlocked );
        Debug.Log("hellUnlocked " + hellUnlocked);
        Debug.Log("trueHellUnlocked " + trueHellUnlocked);
        Debug.Log("timeAttackUnlocked " + timeAttackUnlocked );
    }

    static public void Save()
    {
		// Writes every key that Load reads, with bools stored as 1 or 0, so a Load right after
		// Save restores the same state.
		PlayerPrefs.SetInt("playerId", playerId );
		for (int i = 0; i < playersUnlocked.Length; ++i)
			PlayerPrefs.SetInt("player_" + i, playersUnlocked[i] );
		
        PlayerPrefs.SetInt("pro", proUnlocked);
        PlayerPrefs.SetInt("hell", hellUnlocked);
		PlayerPrefs.SetInt("truehell", trueHellUnlocked);
        PlayerPrefs.SetInt("timeAttack", timeAttackUnlocked);
		PlayerPrefs.SetInt("HasPlayedTimeAttack", HasPlayedTimeAttack ? 1 : 0 );
		PlayerPrefs.SetInt("HasPlayedTrueHell", HasPlayedTrueHell ? 1 : 0 );
        PlayerPrefs.SetInt("firstPlay", firstPlay ? 1 : 0);
        PlayerPrefs.SetInt("pro_unlockshown", proUnlockedShown ? 1 : 0);
        PlayerPrefs.SetInt("hell_unlockshown", hellUnlockedShown ? 1 : 0);
        PlayerPrefs.SetInt("timeAttack_unlockshown", timeAttackUnlockedShown ? 1 : 0);
		PlayerPrefs.SetInt("truehell_unlockshown", trueHellUnlockedShown ? 1 : 0);

        PlayerPrefs.SetInt("cl", currentScene); 

        PlayerPrefs.SetInt("easy_ts", easyTotalScore);
        PlayerPrefs.SetInt("pro_ts", proTotalScore);
        PlayerPrefs.SetInt("hell_ts", hellTotalScore);
		PlayerPrefs.SetInt("truehell_ts", trueHellTotalScore);
        PlayerPrefs.SetInt("timeAttack_ts", timeAttackTotalScore);
		
        PlayerPrefs.SetInt("firstTutorialShown", firstTutorialShown );

        PlayerPrefs.Save();
    }

	

}
