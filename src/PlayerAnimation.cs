/*
 * Drives the shooter's animations through a nested state machine. Start builds AnimationsFSM
 * around the player's Animation component, Update ticks it every frame and keeps the shadow under
 * shadowTarget, and SetState and the On... handlers force states from outside. Enter handlers pick
 * and play a clip and show or hide fakeBall. Exec handlers poll clip progress to chain START_SHOT
 * into SHOOT and then IDLE_NO_BALL, to time the idle bounce sound, and to cycle slideshow clips.
 * Start must run before any state is set, because m_pStateMachine is null until then.
 */
using DALTETEC.Core.FSM;
using UnityEngine;

#region Class PlayerAnimation

public class PlayerAnimation : MonoBehaviour
{
    #region State enum

    /// <summary>
    /// VOID is -1, so the real states count up from 0. VOID is the starting state, and all its
    /// handlers are empty.
    /// </summary>
    public enum State
    {
        VOID = -1,
        IDLE_WITH_BALL,
        START_SHOT,
        SHOOT,
        IDLE_NO_BALL,
        HAPPY,
        SAD,
        HALFTIME,
        SLIDESHOW,
		SUPERSHOT_INTRO
    }

    #endregion

    public GameObject player = null;
    public GameObject playerGfx = null;
    public GameObject fakeBall = null;

    public AudioClip[] bounceClips;

    public GameObject shadowTarget = null;
    public GameObject playerShadow = null;

    /// <summary>
    /// Created in Start rather than assigned in the inspector, and used by PlayBallBounceSnd.
    /// </summary>
    AudioSource audioSource = null;
    AnimationsFSM m_pStateMachine = null;
    
    #region Function Start

    void Start()
    {
        // The position argument is accepted by the constructor but never stored there.
        m_pStateMachine = new AnimationsFSM(this, player.animation, transform.position);
		
        // Prepare the AudioSource
        audioSource = gameObject.AddComponent<AudioSource> ();
        // With linear rolloff, the bounce fades from full volume at the player down to silence at
        // 100 units.
        audioSource.playOnAwake = false;
        audioSource.volume = 1;
        audioSource.minDistance = 0.0f;
        audioSource.maxDistance = 100.0f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
    }
    
    #endregion
    
    #region Function SetState
    
    public void SetState(State eState)
    {
        m_pStateMachine.State = eState;
    }
    
    #endregion

    void OnSetup (StageInfo kStageInfo)
    {
        playerShadow.SetActive(true);
    }
    
    #region Function Update
    
    void Update()
    {
        // Nothing runs until Start has created the machine. The shadow is pinned to height 0.075
        // under shadowTarget's x and z.
        if (m_pStateMachine != null)
        {
            m_pStateMachine.Update();

            playerShadow.transform.position = new Vector3(shadowTarget.transform.position.x, 0.075f, shadowTarget.transform.position.z);
        }
    }

    #endregion

    /// <summary>
    /// Poses the player on the last frame of StartShoot and reads fakeBall's position from that
    /// pose, which is where the ball sits at release. It leaves StartShoot's speed at 0, and
    /// OnStartShotEnter resets it on its next entry.
    /// </summary>
    public Vector3 ComputeBallStartPos()
    {
        player.animation.Play("StartShoot");
        player.animation["StartShoot"].speed = 0.0f;
        player.animation["StartShoot"].normalizedTime = 1.0f;
        player.animation.Sample();
        return fakeBall.transform.position;
    }

    void FreezeAll()
    {
        playerShadow.SetActive(false);
    }
    
    void PlayBallBounceSnd()
    {
        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length-1.
        GameAudioManager.Instance.Play3DSound(audioSource, bounceClips[Random.Range(0, bounceClips.Length)]);
    }

    void OnLaunchRequest()
    {
        m_pStateMachine.State = State.START_SHOT;
    }

    void OnFinished()
    {
        m_pStateMachine.State = State.HAPPY;
    }

    void OnNoBalls()
    {
        // Running out of balls and timing out lead to the same SAD state.
        m_pStateMachine.State = State.SAD;
    }

    void OnTimeout()
    {
        m_pStateMachine.State = State.SAD;
    }

    void OnHalfTimeCutScene()
    {
        m_pStateMachine.State = State.HALFTIME;
    }

    public void OnStartSlideShow()
    {
        m_pStateMachine.State = State.SLIDESHOW;
    }

    public void FinalSuperShotIntro()
    {
        m_pStateMachine.State = State.SUPERSHOT_INTRO;
    }

    #region Class AnimationsFSM

    class AnimationsFSM : DALTETEC.Core.FSM.Object<AnimationsFSM, State>
    {
        public AnimationsFSM(PlayerAnimation _pPlayerAnimation, Animation _pAnimation, Vector3 _pos)
        {
            m_pPlayerAnimation = _pPlayerAnimation;
            m_pAnimation = _pAnimation;
            
            // Speed up idle with ball
            m_pAnimation["IdleWithBall"].speed = 1.5f;
            
            // Add the states to the state machine
            AddState(State.VOID,            (self, time) => {}, (self, time) => {}, (self, time) => {});
            // Only IDLE_WITH_BALL, START_SHOT, SHOOT and SLIDESHOW register exec handlers, and
            // every exit handler is empty.
            AddState(State.IDLE_WITH_BALL,  OnIdleEnter,        OnIdleExec,         (self, time) => {});
            AddState(State.IDLE_NO_BALL,    OnIdleNoBallEnter,  (self, time) => {}, (self, time) => {});
            AddState(State.START_SHOT,      OnStartShotEnter,   OnStartShotExec,    (self, time) => {});
            AddState(State.SHOOT,           OnShotEnter,        OnShotExec,         (self, time) => {});
            AddState(State.HAPPY,           OnHappyEnter,       (self, time) => {}, (self, time) => {});
            AddState(State.SAD,             OnSadEnter,         (self, time) => {}, (self, time) => {});
            AddState(State.HALFTIME,        OnHalftimeEnter,    (self, time) => {}, (self, time) => {});
            AddState(State.SLIDESHOW,       OnSlideshowEnter,   OnSlideshowExec,    (self, time) => {});
            AddState(State.SUPERSHOT_INTRO, OnSuperShotIntroEnter,      (self, time) => {}, (self, time) => {});

            // Starting in VOID means no clip plays until a state is set from outside.
            State = State.VOID;
        }
        
        // Animation triggers
        void OnIdleEnter(AnimationsFSM _pSelf, float _fTime)
        {
            m_pPlayerAnimation.fakeBall.SetActive(true);
            m_pAnimation.CrossFade("IdleWithBall", 0.1f);
			
            // Clearing the latch on entry lets the first bounce after entering idle be heard.
            actionTaked = false;
        }

        void OnIdleExec(AnimationsFSM _pSelf, float _fTime)
        {
            // Wraps the clip's running time into one loop. For example, time 2.5 with length 1.0
            // gives 0.5, which falls inside the bounce window.
            float loopTime = m_pAnimation["IdleWithBall"].time % m_pAnimation["IdleWithBall"].length;
		
            // A latch makes the sound play once per pass through the 0.45–0.55 window. It re-arms
            // only after loopTime leaves the window, so a window that spans several frames still
            // plays the sound once.
            if (actionTaked == false)
            {
                if (loopTime > 0.45f && loopTime < 0.55f)
                {
                    m_pPlayerAnimation.PlayBallBounceSnd();
                    actionTaked = true;
                }
            }
            else
            {
                if (loopTime > 0.45f && loopTime < 0.55f) {}
                else
                {
                    actionTaked = false;
                }
            }
        }

        void OnIdleNoBallEnter(AnimationsFSM _pSelf, float _fTime)
        {
            m_pAnimation.CrossFade("IdleNoBall", 0.5f);
        }

        void OnStartShotEnter(AnimationsFSM _pSelf, float _fTime)
        {
            // Speed is set again on every entry, which also undoes the zero speed left by
            // ComputeBallStartPos.
            m_pAnimation["StartShoot"].speed = 1.35f;
            m_pAnimation.CrossFade("StartShoot", 0.5f);
        }
        
        void OnStartShotExec(AnimationsFSM _pSelf, float _fTime)
        {
            // Once the wind-up clip has finished, the machine moves on to the shot itself.
            if(m_pAnimation["StartShoot"].normalizedTime >= 1.0f)
            {
                State = State.SHOOT;
            }
        }

        void OnShotEnter(AnimationsFSM _pSelf, float _fTime)
        {
            // Play starts the clip at once instead of blending into it. The ball is hidden and
            // OnLaunch is broadcast in the same frame.
            m_pAnimation.Play("Shoot");

            m_pPlayerAnimation.fakeBall.SetActive(false);
            LevelRoot.Instance.BroadcastMessage("OnLaunch");
        }

        void OnShotExec(AnimationsFSM _pSelf, float _fTime)
        {
            if(m_pAnimation["Shoot"].normalizedTime >= 1.0f)
            {
                State = State.IDLE_NO_BALL;
            }
        }

        void OnHappyEnter(AnimationsFSM _pSelf, float _fTime)
        {
            m_pPlayerAnimation.fakeBall.SetActive(false);
            GameManager gameManager = Manager<GameManager>.Get();
            gameManager.Ball.ClearFireEffect();
            // If a super shot is pending, Happy3 plays. Otherwise Random.Range(0, 2) yields 0 or
            // 1, which picks Happy1 or Happy2.
            if (gameManager.SuperShot && !gameManager.SuperShotDone)
            {
                m_strCurrentAnimation = "Happy3";
            } else
            {
                m_strCurrentAnimation = "Happy" + (1 + Random.Range(0, 2));
            }	
            m_pAnimation.Play(m_strCurrentAnimation);
        }

        void OnSadEnter(AnimationsFSM _pSelf, float _fTime)
        {
            m_pPlayerAnimation.fakeBall.SetActive(false);
            GameManager gameManager = Manager<GameManager>.Get();
            // In SAD, a completed super shot still plays Happy3. Otherwise Sad1 or Sad2 is chosen
            // the same way as the happy clips.
            if (gameManager.SuperShot && gameManager.SuperShotDone)
            {
                m_strCurrentAnimation = "Happy3";
            } else
            {
                m_strCurrentAnimation = "Sad" + (1 + Random.Range(0, 2));
            }
            m_pAnimation.Play(m_strCurrentAnimation);
        }
        
        void OnHalftimeEnter(AnimationsFSM _pSelf, float _fTime)
        {
            m_pPlayerAnimation.fakeBall.SetActive(false);
            m_strCurrentAnimation = "HalfTime" + (1 + Random.Range(0, 2));
            m_pAnimation.Play(m_strCurrentAnimation);
        }
        
        void OnSlideshowEnter(AnimationsFSM _pSelf, float _fTime)
        {
            // The start time is moved back by 0 to 2 seconds, so the 5-second check in
            // OnSlideshowExec fires 3 to 5 real seconds in. For example, entering at 10 with a
            // random 1.5 stores 8.5, and the check can pass after 13.5.
            stateEnterTime = _fTime - Random.Range(0.0f, 2.0f);
            // Alternates the clips: the previous Slideshow1 gives Slideshow2, and anything else,
            // including a non-slideshow clip, gives Slideshow1.
            if (m_strCurrentAnimation.Contains("Slideshow"))
            {
                if (m_strCurrentAnimation.Contains("1"))
                {
                    m_strCurrentAnimation = "Slideshow2";
                } else
                {
                    m_strCurrentAnimation = "Slideshow1";
                }
            } else
            {
                m_strCurrentAnimation = "Slideshow1";
            }
            // Rewinds and samples the clip before playing it, so a clip that was played before
            // starts again from its first frame.
            m_pAnimation[m_strCurrentAnimation].normalizedTime = 0.0f;
            m_pAnimation.Sample();
            m_pAnimation.Play(m_strCurrentAnimation);
        }
        
        void OnSlideshowExec(AnimationsFSM _pSelf, float _fTime)
        {
            // Both the finished clip and the minimum time are required. Assigning SLIDESHOW again
            // while already in it relies on the state machine running OnSlideshowEnter again to
            // switch clips.
            if(m_pAnimation[m_strCurrentAnimation].normalizedTime >= 1.0f && _fTime - stateEnterTime > 5.0f)
            {
                State = State.SLIDESHOW;
            }
        }

        void OnSuperShotIntroEnter(AnimationsFSM _pSelf, float _fTime)
        {
            GameManager gameManager = Manager<GameManager>.Get();
            // The fire effect starts only at a combo of 4 or more, and OnHappyEnter clears it.
            if (gameManager.ComboCounter >= 4)
            {
                gameManager.Ball.StartFireEffect();
            }
            m_pPlayerAnimation.fakeBall.SetActive(true);
            // Random.Range(1, 3) returns 1 or 2, so this picks Slideshow1 or Slideshow2 without
            // alternating.
            m_strCurrentAnimation = "Slideshow" + Random.Range(1, 3);
            m_pAnimation.Play(m_strCurrentAnimation);
        }

        #region Member

        private string m_strCurrentAnimation = string.Empty;

        private PlayerAnimation m_pPlayerAnimation = null;
        private Animation m_pAnimation = null;

        /// <summary>
        /// Latch that OnIdleExec uses so the bounce sound plays once per window.
        /// </summary>
        private bool actionTaked = false;
        float stateEnterTime;
        #endregion
    }
    #endregion
}

#endregion
