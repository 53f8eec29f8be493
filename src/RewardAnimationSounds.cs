/*
 * Parameterless methods, each playing one fixed reward sound through GameAudioManager.Instance;
 * none takes arguments or returns a value, and only TimeSavedSound checks a condition before
 * playing.
 */
using UnityEngine;

public class RewardAnimationSounds : MonoBehaviour
{
    void GameModeSound()
    {        
        GameAudioManager.Instance.PlaySound("rew_01_mode");
    }

    void CurrentScoreSound()
    {        
        GameAudioManager.Instance.PlaySound("rew_02_current_score");
    }

    void SessionSound()
    {        
        GameAudioManager.Instance.PlaySound("rew_03_session_bonus");
    }

    void TotalScoreSound()
    {        
        GameAudioManager.Instance.PlaySound("rew_05_total_score");
    }

    void PointsSound()
    {        
        GameAudioManager.Instance.PlaySound("rew_06_points");
    }

    void NewRecordSound()
    {        
        GameAudioManager.Instance.PlaySound("rew_07_new_record");
    }

    void CupSound()
    {        
        GameAudioManager.Instance.PlaySound("rew_08_cup");
    }

    void TimeSavedSound()
    {
        // GameObject.Find returns only active objects, so this sound plays only when an active
        // object named tfTimeSaved exists in the scene.
        if (GameObject.Find("tfTimeSaved") == null)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("rew_04_time_saved");
    }
}
