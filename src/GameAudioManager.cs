using UnityEngine;

/// <summary>
/// Adds mode-dependent music, jingles and crowd reactions on top of AudioManager. Many handlers are
/// reached by name through SendMessage.
/// </summary>
public class GameAudioManager : AudioManager
{
	public static GameAudioManager Instance = null;
    private string m_strMusic = string.Empty;
	
	private float fadeSource;
	private float fadeTarget;
	
	private float bgStartPitch;
	
	private float loudTimer;
	private float loudInterval;
    
    private bool ingameSoundsEnabled;

	private GameManager gameManager;

	// Use this for initialization
	void Start()
	{
        // Runs in Start, after Awake has found the GameManager. Instance is set even if Initialize
        // failed.
        base.Initialize();
        Instance = this;
	}

	void OnBasket(bool perfect)
	{
		string soundName = string.Empty;
		if (perfect == true)
		{
			soundName = "perfect";
		}
		else
		{
			soundName = "great";
		}

		PlaySound(soundName);
	}
	
	void PlayCrowdBallOut()
	{
		// Hacky but need to distinguish between easy mode and hell mode
		if(gameManager.GameType == GameManager.GameTypes.EASY)
		{
			return;
		}
		
		// Skipping hell mode
		if( gameManager.GameType == GameManager.GameTypes.HELL )
		{
			return;
		}

		// Skipping TH mode
		if (gameManager.GameType == GameManager.GameTypes.TRUE_HELL)
		{
			return;
		}

		if(this.ingameSoundsEnabled)
        {
            PlaySoundRange("crowd_ball_out", 2);
        }
	}
	
	public void PlayCrowdExult()
	{		
		// Skipping hell mode
		if( gameManager.GameType == GameManager.GameTypes.HELL )
		{
			return;
		}

		// Skipping TH mode
		if (gameManager.GameType == GameManager.GameTypes.TRUE_HELL)
		{
			return;
		}

        if (this.ingameSoundsEnabled)
        {
			// Play exult different in case of Easy Mode		
			if(gameManager.GameType == GameManager.GameTypes.EASY)
			{
				// Easy mode uses courtyard sounds instead of the arena crowd.
				PlaySoundRange("courtyard_exult", 2);
			}
			else
			{
				PlaySoundRange("crowd_exult",4, 0.8f);
			}
		}
	}

    public void OnSuperShotResult(bool basketDone)
    {
        if (ingameSoundsEnabled == false)
        {
            return;
        }

        if(basketDone)
        {
            PlaySoundRange("crowd_exult", 2, 0.8f);
        }
        else
        {
            PlaySoundRange("crowd_ball_out", 2);
        }
    }

	void PlayCrowdNoPoints()
	{		
		// Hacky but need to distinguish between easy mode and hell mode
		if(gameManager.GameType == GameManager.GameTypes.EASY)
		{
			return;
		}
	
        if (this.ingameSoundsEnabled)
        {
            // Unlike the other crowd calls, this one also plays in hell modes.
            PlaySoundRange("crowd_no_points", 4);
        }
	}
	
	void OnHalfTimeCutScene()
	{
		// Hacky but need to distinguish between easy mode and hell mode
		if(gameManager.GameType == GameManager.GameTypes.EASY)
		{
			return;
		}
		
		// Skipping hell mode
		if( gameManager.GameType == GameManager.GameTypes.HELL )
		{
			return;
		}

		// Skipping TH mode
		if (gameManager.GameType == GameManager.GameTypes.TRUE_HELL)
		{
			return;
		}

        // This ignores ingameSoundsEnabled.
        PlaySoundRange("crowd_exult", 4, 0.8f);
    }
	
	void PlayCrowdCombo(int n)
	{
		// Hacky but need to distinguish between easy mode and hell mode
		if(gameManager.GameType == GameManager.GameTypes.EASY)
		{
			return;
		}
		
		// Skipping hell mode
		if( gameManager.GameType == GameManager.GameTypes.HELL )
		{
			return;
		}

		// Skipping TH mode
		if (gameManager.GameType == GameManager.GameTypes.TRUE_HELL)
		{
			return;
		}

        if (this.ingameSoundsEnabled)
        {
            PlaySoundRange("crowd_combox", 6);
        }
	}
	
	void PlayCrowdClap(int combo)
	{
		// Hacky but need to distinguish between easy mode and hell mode
		if(gameManager.GameType == GameManager.GameTypes.EASY)
		{
			return;
		}
		
		// Skipping hell mode
		if( gameManager.GameType == GameManager.GameTypes.HELL )
		{
			return;
		}

		// Skipping TH mode
		if (gameManager.GameType == GameManager.GameTypes.TRUE_HELL)
		{
			return;
		}

		if(this.ingameSoundsEnabled)
        {
            // Clapping starts from a combo of 6, and then plays half the time.
            if(combo < GameManager.MAX_COMBO)
            {
                return;
            }

		    // three in the draw
		    if(Random.Range(0,2) == 1)
		    {
            	PlaySound("crowd_clap");
		    }
        }
	}
	
	void PlayIngameMusic()
	{
		// Hacky but need to distinguish between easy mode and hell mode
		if(gameManager.GameType == GameManager.GameTypes.EASY)
		{
			m_strMusic = "music_courtyard";
		}
		else
		{
			if(gameManager.GameType == GameManager.GameTypes.PRO || gameManager.GameType == GameManager.GameTypes.TIME_ATTACK)
			{
				PlaySound("intro");
				m_strMusic = "crowd_generic";
			}
			else
			{
				m_strMusic = "hell_music";
			}
			
		}

		// Start now!	   
		PlayMusic(m_strMusic);
	}
	
	public void ResumeIngameMusicDelayed(float fDelay)
	{
		// Nothing resumes until PlayIngameMusic has chosen a track.
		if(m_strMusic.Length == 0)
		{
			return;
		}
		PlayMusicDelayed(m_strMusic, fDelay);
	}

	void OnFinished()
	{
		// StopAllSources leaves the music playing. The jingle then schedules it to restart after
		// 3.5 s.
		StopAllSources();
		if(gameManager.SuperShot)
		{
			PlayJinglePositive();
		}
	}
	
	void OnTimeout()
	{
		StopAllSources();
		PlayJingleNegative();
	}
	
	void OnNoBalls()
	{
		StopAllSources();
		PlayJingleNegative();
	}

	public void PlayJinglePositive()
	{
		string strJingle = string.Empty;
		
		// Hacky but need to distinguish between easy mode and hell mode
		if(gameManager.GameType == GameManager.GameTypes.EASY)
		{
			strJingle = "courtyard_jingle_positive";
		}
		else
		{
			if(gameManager.GameType == GameManager.GameTypes.PRO || gameManager.GameType == GameManager.GameTypes.TIME_ATTACK)
			{
				strJingle = "jingle_positivo";
			}
			else if( gameManager.GameType == GameManager.GameTypes.HELL || gameManager.GameType == GameManager.GameTypes.TRUE_HELL )
			{
				// Other game types leave the name empty, and the warning comes from a failed load.
				strJingle = "hell_jingle_positive";
			}
		}
		
		// Play now!
		PlaySound(strJingle);		
		
		// Resume background
		ResumeIngameMusicDelayed(3.5f);	
	}
	
	public void PlayJingleNegative()
	{
		string strJingle = string.Empty;
		
		// Hacky but need to distinguish between easy mode and hell mode
		if(gameManager.GameType == GameManager.GameTypes.EASY)
		{
			strJingle = "courtyard_jingle_negative";
		}
		else
		{
			if(gameManager.GameType == GameManager.GameTypes.PRO || gameManager.GameType == GameManager.GameTypes.TIME_ATTACK )
			{
				strJingle = "jingle_negativo";
			}
			else if( gameManager.GameType == GameManager.GameTypes.HELL || gameManager.GameType == GameManager.GameTypes.TRUE_HELL )
			{
				strJingle = "hell_jingle_negative";
			}
		}
		
		// Play now!
		PlaySound(strJingle);		
		
		// Resume background
		ResumeIngameMusicDelayed(3.5f);
	}
	
	public void PlayComboSnd(int combo)
	{
		int combosnd = combo;
		if(combosnd > 4)
		{
			// Capped at 4, so the clips range from combo0 to combo3. A combo of 0 or less makes
			// Random.Range return 0, which is combo0.
			combosnd = 4;
		}
		
		// Playing combo sound between the 3
		PlaySoundRange("combo",combosnd);
			
	}
	
	void OnReset()
	{
	}

	void Awake()
	{
		// Throws if no object has the GameManagers tag.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<GameManager>();
	}

	private void EnableIngameSounds(bool state)
	{
		ingameSoundsEnabled = state;
	}

	private void FadeIntro()
	{
	}
}
