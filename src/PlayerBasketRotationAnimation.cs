/*
 * Runs an opponent who rotates the basket as an obstacle. OnSetup reads the stage timing, places
 * the figure and resets it to IDLE. The nested AnimationsFSM waits in IDLE, then plays OBSTACLE,
 * which swings basketAnim from 90 to 270 degrees about the up axis, and OBSTACLE_END, which swings
 * it back. OnBasket and OnLaunchEnded record whether a launch ended during an obstacle without
 * scoring, and the end of OBSTACLE_END then broadcasts OnObstacle. OnStart (called from
 * OnLevelStarted) must run before OnSetup or SetState. Hiding playerGfx also stops Update from
 * ticking the machine.
 */
using UnityEngine;
using DALTETEC.Core.FSM;

public class PlayerBasketRotationAnimation : MonoBehaviour
{
    public enum State
    {
        VOID = -1,
        IDLE,
        OBSTACLE,
        OBSTACLELOOP,
        OBSTACLE_END,
        HAPPY
    }

    public GameObject player = null;
    public GameObject playerGfx = null;

    public GameObject basketAnim = null;

    public GameObject shadowTarget = null;
    public GameObject playerShadow = null;

    /// <summary>
    /// Each write to basketAnim's rotation goes through this field first.
    /// </summary>
    Quaternion basketRot;

    AnimationsFSM m_pStateMachine = null;

    /// <summary>
    /// Seconds to wait in IDLE before an obstacle. firstFrequency is used for the first wait after
    /// a reset.
    /// </summary>
    private float frequency;
    private float firstFrequency;

	private ClothController clothController;

    /// <summary>
    /// Reset in OnSetup for each shot. basketDone and obstacleSuccess together decide whether
    /// OnObstacle is broadcast.
    /// </summary>
    bool basketDone;
    bool obstacleSuccess;

    public void OnStart()
    {
        m_pStateMachine = new AnimationsFSM(this, player.animation, transform.position);
		
		// Requires an object tagged Cloth that carries a ClothController.
		clothController = GameObject.FindGameObjectWithTag("Cloth").GetComponent<ClothController>();
    }

    public void SetState(State eState)
    {
        m_pStateMachine.State = eState;
    }

    void Update()
    {
        // Hiding the figure pauses the state machine and the shadow along with it.
        if (playerGfx.activeSelf && m_pStateMachine != null)
        {
            m_pStateMachine.Update();

            playerShadow.transform.position = new Vector3(shadowTarget.transform.position.x, 0.075f, shadowTarget.transform.position.z);
        }
    }

    void OnLevelStarted()
    {
        OnStart();

        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    void OnHalfTimeCutScene()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    void OnFinished()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    void OnTimeout()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    void OnNoBalls()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    void FinalSuperShotIntro()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    void OnSetup(StageInfo stageInfo)
    {
        // Expects at least one entry, and a first entry of 0 or less disables the figure. For
        // example, {4, 6} waits 4 s before the first obstacle and 6 s after that, while {5} waits
        // 5 s every time.
        frequency = stageInfo.ObstacleSitguyFrequency[0];

        if (frequency > 0)
        {
            if (stageInfo.ObstacleSitguyFrequency.Length > 1)
            {
                firstFrequency = stageInfo.ObstacleSitguyFrequency[0];
                frequency = stageInfo.ObstacleSitguyFrequency[1];
            }
            else
            {
                firstFrequency = frequency;
            }
            playerGfx.SetActive(true);
            playerShadow.SetActive(true);

            // Restore position
            transform.position = new Vector3(0, 0, 13.17951f);
            // Turns the figure to face down the negative Z axis from its restored spot.
            transform.LookAt(transform.position + (-Vector3.forward), Vector3.up);

            // In case stopped during a cutscene
            if (m_pStateMachine.State == State.HAPPY || !Manager<GameManager>.Get().IsRepeatShot)
            {
				// Resets to IDLE when the last state was HAPPY or this is not a repeat shot.
				// Setting firstTime makes the next wait use firstFrequency.
				player.animation.Stop();
                m_pStateMachine.firstTime = true;

                m_pStateMachine.State = State.IDLE;
            }
        }
        else
        {
            playerGfx.SetActive(false);
            playerShadow.SetActive(false);
        }

        // Cleared for every shot, whether or not the figure is shown.
        basketDone = false;
        obstacleSuccess = false;
    }

    void OnBasket(bool perfect)
    {
        basketDone = true;
    }

    void OnLaunchEnded()
    {
        // A launch that ends during any obstacle state without a basket counts as blocked by the
        // obstacle.
        if (
            m_pStateMachine.State == State.OBSTACLE ||
            m_pStateMachine.State == State.OBSTACLELOOP ||
            m_pStateMachine.State == State.OBSTACLE_END
            )
        {
            if (!basketDone)
            {
                obstacleSuccess = true;
            }
        }
    }
	
	void PrepareForObstacleCam()
	{
        // Switches to the celebration and moves the figure one unit along x from its OnSetup
        // position.
        m_pStateMachine.State = State.HAPPY;
        transform.position = new Vector3(1, 0, 13.17951f);
	}

    class AnimationsFSM : DALTETEC.Core.FSM.Object<AnimationsFSM, State>
    {
        public AnimationsFSM(PlayerBasketRotationAnimation _pPlayerAnimation, Animation _pAnimation, Vector3 _pos)
        {
            m_pPlayerAnimation = _pPlayerAnimation;
            m_pAnimation = _pAnimation;

            // Add the states to the state machine
            AddState(State.VOID, (self, time) => { }, (self, time) => { }, (self, time) => { });
            // Only IDLE, OBSTACLE, OBSTACLE_END and HAPPY are given handlers.
            AddState(State.IDLE, OnIdleEnter, OnIdleExec, OnIdleExit);
            AddState(State.OBSTACLE, OnObstacleEnter, OnObstacleExec, OnObstacleExit);
            AddState(State.OBSTACLE_END, OnObstacleEndEnter, OnObstacleEndExec, OnObstacleEndExit);
            AddState(State.HAPPY, OnHappyEnter, OnHappyExec, (self, time) => { });

            State = State.VOID;

            // The end and celebration clips are sped up once, here. Other clip speeds are set on
            // each state entry.
            m_pAnimation["RotatingBasketEnd"].speed = 1.15f;
            m_pAnimation["OpponentHappy1"].speed = 1.25f;
            m_pAnimation["OpponentHappy2"].speed = 1.25f;
            m_pAnimation["OpponentHappy3"].speed = 1.25f;

            // The game manager and the Backboard object are looked up once and kept for every
            // handler.
            gameManager = Manager<GameManager>.Get();
            basketBackBoard = GameObject.FindGameObjectWithTag("Backboard");
        }

        float stateEnterTime = 0;

        void OnIdleEnter(AnimationsFSM self, float time)
        {
            stateEnterTime = time;

            m_pAnimation["RotatingBasketStay"].speed = 0.2f;
            m_pAnimation.CrossFade("RotatingBasketStay", 1.5f);
        }

        void OnIdleExec(AnimationsFSM pSelf, float time)
        {
            // Waits only while the game is aiming or in a shot. Time keeps running in other
            // states, so a long pause can trigger the obstacle as soon as aiming resumes.
            if (gameManager.GameState == GameManager.GameStates.Aiming ||
                gameManager.GameState == GameManager.GameStates.Shot)
            {
                float freq = m_pPlayerAnimation.frequency;
                if (firstTime)
                {
                    freq = m_pPlayerAnimation.firstFrequency;
                }
                if (time - stateEnterTime > freq &&
                    basketBackBoard.activeSelf)
                {
                    State = State.OBSTACLE;
                }
            }
        }

        void OnIdleExit(AnimationsFSM self, float time)
        {
            // After the first idle ends, waits switch to the regular frequency.
            firstTime = false;
        }

        void OnObstacleEnter(AnimationsFSM self, float time)
        {
            m_pAnimation["RotatingBasket"].speed = 1.65f;
            m_pAnimation.CrossFade("RotatingBasket", 0.65f);
            stateEnterTime = time;
            // OBSTACLE lasts a fixed 2.25 seconds, whatever the clip's progress.
            obstacleTimeLength = 2.25f;

            feedbackTime = -1;
            feedbackDone = false;

            soundPlayed = false;

        }
        void OnObstacleExec(AnimationsFSM self, float time)
        {
            // Maps clip progress from 0.5 to 0.878 onto 0 to 1. For example, a normalizedTime of
            // 0.689 gives 0.5.
            float prct = Mathf.Clamp01((m_pAnimation["RotatingBasket"].normalizedTime - 0.5f) / 0.378f);
            // On first passing the halfway mark, the clip is slowed to 0.05 for 0.45 s as a brief
            // hold before the swing.
            if (!feedbackDone &&
                m_pAnimation["RotatingBasket"].normalizedTime > 0.5f)
            {
                feedbackDone = true;
                feedbackTime = time;
                m_pAnimation["RotatingBasket"].speed = 0.05f;
            }
            if (feedbackTime > 0)
            {
                // During the hold the basket keeps its starting angle.
                if (prct > 0)
                {
                    prct = 0;
                }
                if (time - feedbackTime > 0.45f)
                {
                    feedbackTime = -1;
                    m_pAnimation["RotatingBasket"].speed = 1.65f;
                }
            }

            if (prct > 0)
            {
                if (!soundPlayed)
                {
                    if (basketBackBoard.activeSelf)
                    {
                        GameAudioManager.Instance.PlaySound("turn_basket01");
                    }
                    soundPlayed = true;
                }
                if (basketBackBoard.activeSelf)
                {
                    //这种角度变换，会一直打开关闭cloth系统！
                    m_pPlayerAnimation.clothController.DisableCloth();
                    // prct 0 gives 90 degrees, 0.5 gives 180 and 1 gives 270.
                    float angle = 90.0f + prct * 180.0f;
                    m_pPlayerAnimation.basketRot = Quaternion.AngleAxis(angle, Vector3.up);
                    m_pPlayerAnimation.basketAnim.transform.rotation = m_pPlayerAnimation.basketRot;
                    m_pPlayerAnimation.clothController.EnableCloth();
                }
            }

            // Leaving waits for the backboard to be active, so a hidden backboard holds the
            // machine in OBSTACLE.
            if (time - stateEnterTime > obstacleTimeLength && 
                basketBackBoard.activeSelf)
            {
                State = State.OBSTACLE_END;
            }

        }

        void OnObstacleExit(AnimationsFSM self, float time)
        {
        }

        void OnObstacleEndEnter(AnimationsFSM self, float time)
        {
            m_pAnimation.CrossFade("RotatingBasketEnd", 0.5f);

            soundPlayed = false;
        }

        void OnObstacleEndExec(AnimationsFSM self, float time)
        {
            // The return sound starts at 10% of the end clip, once.
            if (m_pAnimation["RotatingBasketEnd"].normalizedTime >= 0.1f &&
                !soundPlayed)
            {
                if (basketBackBoard.activeSelf)
                {
                    GameAudioManager.Instance.PlaySound("turn_basket02");
                }
                soundPlayed = true;
            }

            if (basketBackBoard.activeSelf)
            {
                m_pPlayerAnimation.clothController.DisableCloth();
                // The reverse swing runs from normalizedTime 0.1 to 0.8: 0.1 gives 270 degrees,
                // 0.45 gives 180 and 0.8 gives 90.
                float angle = 90.0f + 180.0f * (1 - Mathf.Clamp01((m_pAnimation["RotatingBasketEnd"].normalizedTime - 0.1f) / 0.7f));
                m_pPlayerAnimation.basketRot = Quaternion.AngleAxis(angle, Vector3.up);
                m_pPlayerAnimation.basketAnim.transform.rotation = m_pPlayerAnimation.basketRot;
                m_pPlayerAnimation.clothController.EnableCloth();
            }

            // OnObstacle is broadcast only while the backboard is active, after the state has
            // already been set back to IDLE.
            if (m_pAnimation["RotatingBasketEnd"].normalizedTime >= 1.0f)
            {
                if (basketBackBoard.activeSelf)
                {
                    State = State.IDLE;
                    if (m_pPlayerAnimation.obstacleSuccess)
                    {
                        LevelRoot.Instance.BroadcastMessage("OnObstacle", m_pPlayerAnimation.gameObject);
                    }
                }
            }
        }

        void OnObstacleEndExit(AnimationsFSM self, float time)
        {
            // On leaving the state the basket snaps to 90 degrees, even if the swing back was not
            // finished.
            m_pPlayerAnimation.clothController.DisableCloth();
            m_pPlayerAnimation.basketRot = Quaternion.AngleAxis(90.0f, Vector3.up);
            m_pPlayerAnimation.basketAnim.transform.rotation = m_pPlayerAnimation.basketRot;
            m_pPlayerAnimation.clothController.EnableCloth();
        }

        // Animation triggers
        void OnHappyEnter(AnimationsFSM pSelf, float fTime)
        {
            // Random.Range(0, 3) yields 0 to 2, which picks OpponentHappy1 to OpponentHappy3.
            m_strCurrentAnimation = "OpponentHappy" + (1 + Random.Range(0, 3));
            m_pAnimation.Play(m_strCurrentAnimation);
            m_pPlayerAnimation.obstacleSuccess = false;

            // Calls NexShotAdditiveDelay with 1.75, matching the celebration this state plays.
            gameManager.NexShotAdditiveDelay(1.75f);
        }

        void OnHappyExec(AnimationsFSM pSelf, float fTime)
        {
        }

        float obstacleTimeLength;

        GameObject basketBackBoard;

        /// <summary>
        /// Set by OnSetup and cleared when IDLE exits. It picks which frequency the IDLE wait uses.
        /// </summary>
        public bool firstTime = false;
        GameManager gameManager;

        private PlayerBasketRotationAnimation m_pPlayerAnimation;
        private Animation m_pAnimation = null;
        private string m_strCurrentAnimation;

        bool feedbackDone;
        /// <summary>
        /// -1 means no hold is running. A positive value is the time the 0.45 s hold began.
        /// </summary>
        float feedbackTime;

        bool soundPlayed;
    }
}
