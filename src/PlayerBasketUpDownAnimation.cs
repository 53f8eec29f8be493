/*
 * Drives an opponent that hangs on the basket, pulls it down at intervals as an obstacle, and then
 * raises it again. The component reacts to broadcast game messages (level start, setup, basket,
 * launch end, cutscenes) by showing or hiding the figure and its shadow. The nested state machine,
 * ticked from Update, runs the idle, lowering, raising and celebration phases. OnSetup reads the
 * state machine and cloth controller that OnStart creates, so OnStart must run first. The state
 * machine reads the outer frequencies, basket object, cloth controller and obstacleSuccess
 * directly, and writes the basket height and obstacleSuccess back.
 */
using UnityEngine;

public class PlayerBasketUpDownAnimation : MonoBehaviour 
{
    public GameObject player = null;
    public GameObject playerGfx = null;

    public GameObject basketAnim = null;

    public GameObject shadowTarget = null;
    public GameObject playerShadow = null;

    /// <summary>
    /// Local Y of the basket at rest; every lowering is measured downward from this value, with
    /// 1.05 as the full drop.
    /// </summary>
    private const float BASKETY = 1.97122f;

    AnimationsFSM m_pStateMachine = null;

    /// <summary>
    /// Seconds spent in IDLE before each later pull; firstFrequency is the wait used for the first
    /// pull after a reset.
    /// </summary>
    private float frequency = 0.0f;
    private float firstFrequency = 0.0f;

    private ClothController clothController = null;

    /// <summary>
    /// basketDone is set by OnBasket. obstacleSuccess marks a launch that ended without scoring
    /// while the basket was held down. OnSetup clears both.
    /// </summary>
    private bool basketDone = false;
    private bool obstacleSuccess = false;

    /// <summary>
    /// Builds the state machine and finds the cloth by the "Cloth" tag; the other handlers expect
    /// both to exist.
    /// </summary>
    public void OnStart()
    {
        m_pStateMachine = new AnimationsFSM(this, player.animation, transform.position);
        clothController = GameObject.FindGameObjectWithTag("Cloth").GetComponent<ClothController>();
    }

    public enum State
    {
        VOID = -1,
        IDLE = 0,
        OBSTACLE,
        OBSTACLELOOP,
        OBSTACLE_END,
        HAPPY,
    }

    public void SetState(State eState)
    {
        m_pStateMachine.State = eState;
    }

    void Update()
    {
        // Nothing ticks while the figure is hidden or before OnStart, so the state machine stays
        // in whatever state it was in.
        if (playerGfx.activeSelf && m_pStateMachine != null)
        {
            m_pStateMachine.Update();
            // The shadow sits just above the ground under shadowTarget and grows by 10% per unit
            // of the target's height, so at y = 2 the scale is 1.2 on every axis.
            playerShadow.transform.position = new Vector3(shadowTarget.transform.position.x, 0.075f, shadowTarget.transform.position.z);
            playerShadow.transform.localScale = Vector3.one + 2.0f * Vector3.one * shadowTarget.transform.position.y * 0.05f;
        }
    }

    private void OnLevelStarted()
    {
        OnStart();        
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    private void OnHalfTimeCutScene()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    private void OnFinished()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }


    private void OnTimeout()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }


    private void OnNoBalls()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    private void FinalSuperShotIntro()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    private void OnSetup(StageInfo stageInfo)
    {
        // Index 0 is read before any length check, so the stage data needs at least one entry; a
        // value of zero or less turns this obstacle off for the stage.
        frequency = stageInfo.ObstacleHeightFrequency[0];
        if (frequency > 0.0f)
        {
            // With two entries, the first is the opening wait and the second the repeat wait. For
            // example, {4, 8} waits 4 s before the first pull and 8 s between later ones. With one
            // entry, both waits are the same.
            if (stageInfo.ObstacleHeightFrequency.Length > 1)
            {
                firstFrequency = stageInfo.ObstacleHeightFrequency[0];
                frequency = stageInfo.ObstacleHeightFrequency[1];
            }
            else
            {
                firstFrequency = frequency;
            }

            playerGfx.SetActive(true);
            playerShadow.SetActive(true);
            transform.position = new Vector3(0.0f, 0.0f, 13.17951f);
            transform.LookAt(transform.position - Vector3.forward, Vector3.up);
            // A repeat shot keeps the running cycle unless the figure was celebrating. Otherwise
            // the animation stops and the cycle restarts from IDLE with the opening wait.
            if (m_pStateMachine.State == State.HAPPY || !Manager<GameManager>.Get().IsRepeatShot)
            {
                player.animation.Stop();
                m_pStateMachine.firstTime = true;
                m_pStateMachine.State = State.IDLE;
            }
        }
        else
        {
            playerGfx.SetActive(false);
            playerShadow.SetActive(false);

            // The cloth is switched off while the basket moves and back on afterwards; every
            // basket move in this file is wrapped the same way.
            clothController.DisableCloth();
            basketAnim.transform.localPosition = new Vector3(basketAnim.transform.localPosition.x, BASKETY, basketAnim.transform.localPosition.z);
            clothController.EnableCloth();
        }

        basketDone = false;
        obstacleSuccess = false;
    }

    private void OnBasket(bool perfect)
    {
        basketDone = true;
    }

    private void OnLaunchEnded()
    {
        // A launch that ends during any obstacle phase without a basket counts as a block;
        // OnObstacleEndExec reports it later.
        if (m_pStateMachine.State == State.OBSTACLE || m_pStateMachine.State == State.OBSTACLELOOP || m_pStateMachine.State == State.OBSTACLE_END)
        {
            if (!basketDone)
            {
                obstacleSuccess = true;
            }
        }
    }

    private void PrepareForObstacleCam()
    {
        // Celebration takes over from the obstacle cycle, and the figure is shifted one unit along
        // X.
        m_pStateMachine.State = State.HAPPY;
        transform.position = new Vector3(1.0f, 0.0f, 13.17951f);
    }

    /// <summary>
    /// Each registered handler receives the machine and a time value, which drives the waits and
    /// hold durations below.
    /// </summary>
    class AnimationsFSM : DALTETEC.Core.FSM.Object<AnimationsFSM, State>
    {
        private GameManager gameManager = null;
        PlayerBasketUpDownAnimation m_pPlayerAnimation = null;
        Animation m_pAnimation = null;

        /// <summary>
        /// Start time of the current phase. IDLE measures its wait from it, and OBSTACLE resets it
        /// when the pull begins so that obstacleTimeLength counts from there.
        /// </summary>
        float stateEnterTime = 0.0f;

        bool looping = false;
        float obstacleTimeLength = 0.0f;

        string m_strCurrentAnimation = null;

        GameObject basketBackBoard = null;

        /// <summary>
        /// OnSetup sets this so the next IDLE waits firstFrequency; OnIdleExit clears it, so only
        /// one wait uses the opening value.
        /// </summary>
        public bool firstTime = false;

        bool prepared = false;
        bool soundPlayed = false;

        public AnimationsFSM(PlayerBasketUpDownAnimation pPlayerAnimation, Animation pAnimation, Vector3 _pos)
        {
            m_pPlayerAnimation = pPlayerAnimation;
            m_pAnimation = pAnimation;

            //Initialize the states/methods that handle their transitions
            Function ignore = (AnimationsFSM a, float b) => { return; };
            AddState(State.VOID, ignore, ignore, ignore);
            AddState(State.IDLE, OnIdleEnter, OnIdleExec, OnIdleExit);
            AddState(State.OBSTACLE, OnObstacleEnter, OnObstacleExec, OnObstacleExit);
            AddState(State.OBSTACLE_END, OnObstacleEndEnter, OnObstacleEndExec, OnObstacleEndExit);

            AddState(State.HAPPY, OnHappyEnter, OnHappyExec, ignore);

            //Start out in the void state which isn't meaningful but may help with instrumentation
            //(no transitions are made into the void state)
            State = State.VOID;

            m_pAnimation["AttachToBasketEnd"].speed = 1.15f;
            m_pAnimation["AttachToBasketLoop"].speed = 0.3f;

            m_pAnimation["OpponentHappy1"].speed = 1.25f;
            m_pAnimation["OpponentHappy2"].speed = 1.25f;
            m_pAnimation["OpponentHappy3"].speed = 1.25f;

            gameManager = Manager<GameManager>.Get();
            basketBackBoard = GameObject.FindGameObjectWithTag("Backboard");
        }

        void OnIdleEnter(AnimationsFSM self, float time)
        {
            stateEnterTime = time;
           
            m_pAnimation.CrossFade("AttachToBasketStay", 0.5f);
        }

        void OnIdleExec(AnimationsFSM pSelf, float time)
        {
            // The countdown only advances while aiming or during a shot, and the pull also needs
            // the backboard to be visible.
            if (gameManager.GameState == GameManager.GameStates.Aiming ||
                gameManager.GameState == GameManager.GameStates.Shot)
            {
                float waitTime = m_pPlayerAnimation.frequency;
                if (firstTime)
                {
                    waitTime = m_pPlayerAnimation.firstFrequency;
                }
                if (time - stateEnterTime > waitTime && basketBackBoard.activeSelf)
                {
                    State = State.OBSTACLE;
                }
            }
        }

        void OnIdleExit(AnimationsFSM self, float time)
        {
            firstTime = false;
        }

        void OnObstacleEnter(AnimationsFSM self, float time)
        {
            prepared = false;
            m_pAnimation.CrossFade("AttachToBasketPrepare", 0.5f);

            stateEnterTime = time;
            soundPlayed = false;
        }

        void OnObstacleExec(AnimationsFSM self, float time)
        {
            // This state has two phases: first it waits for the prepare clip to finish and at
            // least one second to pass, then it runs the pull.
            if (!prepared)
            {
                if (m_pAnimation["AttachToBasketPrepare"].normalizedTime >= 1.0f &&
                    time - stateEnterTime > 1.0f)
                {
                    prepared = true;
                    m_pAnimation["AttachToBasket"].speed = 1.25f;
                    m_pAnimation.CrossFade("AttachToBasket", 0.5f);

                    looping = false;

                    stateEnterTime = time;
                    // Float Random.Range gives 1 to 2, so the hold lasts 4 to 5 seconds from the
                    // start of the pull.
                    obstacleTimeLength = 3.0f + Random.Range(1.0f, 2.0f);

                    GameAudioManager.Instance.PlaySound("jump");
                }
            }
            else
            {
                // The basket follows the clip: it stays put until normalizedTime 0.75, then lowers
                // linearly to the full 1.05 drop at 1.0. At 0.875, Clamp01(0.5) gives y = BASKETY
                // - 0.525.
                float y = BASKETY;
                if (!looping)
                {
                    // The lowering sound plays once per pull, just before the basket starts to
                    // move, and only while the backboard is shown; the flag is set either way.
                    if (m_pAnimation["AttachToBasket"].normalizedTime >= 0.65f && !soundPlayed)
                    {
                        if (basketBackBoard.activeSelf)
                        {
                            GameAudioManager.Instance.PlaySound("lower_basket");
                        }
                        soundPlayed = true;
                    }

                    y -= 1.05f * Mathf.Clamp01((m_pAnimation["AttachToBasket"].normalizedTime - 0.75f) / 0.25f);
                    if (m_pAnimation["AttachToBasket"].normalizedTime >= 1.0f)
                    {
                        m_pAnimation.CrossFade("AttachToBasketLoop", 1.0f);
                        looping = true;
                    }
                }
                else
                {
                    y -= 1.05f;
                    // The loop speed is redrawn every frame, between 0.3 and 0.45.
                    m_pAnimation["AttachToBasketLoop"].speed = 0.3f + Random.Range(0.0f, 0.15f);
                }

                // Skips the cloth toggle when the basket is already at the target height or the
                // backboard is hidden.
                if (Mathf.Abs(m_pPlayerAnimation.basketAnim.transform.localPosition.y - y) > float.Epsilon && basketBackBoard.activeSelf)
                {
                    m_pPlayerAnimation.clothController.DisableCloth();
                    m_pPlayerAnimation.basketAnim.transform.localPosition = new Vector3(m_pPlayerAnimation.basketAnim.transform.localPosition.x, y, m_pPlayerAnimation.basketAnim.transform.localPosition.z);
                    m_pPlayerAnimation.clothController.EnableCloth();                
                }

                // The hold ends when its time runs out, or, once fully lowered, as soon as a block
                // was recorded or the backboard is hidden.
                if (time - stateEnterTime > obstacleTimeLength ||
                    (looping &&
                     (m_pPlayerAnimation.obstacleSuccess || !basketBackBoard.activeSelf)))
                {
                    State = State.OBSTACLE_END;
                }
            }            
        }


        

        void OnObstacleExit(AnimationsFSM self, float time)
        {
        }

        void OnObstacleEndEnter(AnimationsFSM self, float time)
        {
            m_pAnimation.CrossFade("AttachToBasketEnd", 0.5f);

            if (basketBackBoard.activeSelf)
            {
                GameAudioManager.Instance.PlaySound("raise_basket");
            }
        }

        void OnObstacleEndExec(AnimationsFSM self, float time)
        {
            // Raising mirrors the pull: at normalizedTime 0 the basket is fully lowered, at 0.5 it
            // is 0.525 below rest, and at 1.0 it is back at BASKETY.
            float y = BASKETY - 1.05f * (1.0f - m_pAnimation["AttachToBasketEnd"].normalizedTime);
            if (basketBackBoard.activeSelf)
            {
                m_pPlayerAnimation.clothController.DisableCloth();
                m_pPlayerAnimation.basketAnim.transform.localPosition = new Vector3(m_pPlayerAnimation.basketAnim.transform.localPosition.x, y, m_pPlayerAnimation.basketAnim.transform.localPosition.z);
                m_pPlayerAnimation.clothController.EnableCloth();
            }

            if (m_pAnimation["AttachToBasketEnd"].normalizedTime >= 1.0f)
            {
                State = State.IDLE;
                // A recorded block is announced to the whole level only once the raise has
                // finished.
                if (m_pPlayerAnimation.obstacleSuccess)
                {
                    LevelRoot.Instance.BroadcastMessage("OnObstacle", m_pPlayerAnimation.gameObject);
                }
            }
        }

        void OnObstacleEndExit(AnimationsFSM self, float time)
        {
            // Snaps the basket to BASKETY, because the last raise frame lands above it when
            // normalizedTime passes 1.
            m_pPlayerAnimation.clothController.DisableCloth();
            m_pPlayerAnimation.basketAnim.transform.localPosition = new Vector3(m_pPlayerAnimation.basketAnim.transform.localPosition.x, BASKETY, m_pPlayerAnimation.basketAnim.transform.localPosition.z);
            m_pPlayerAnimation.clothController.EnableCloth();

            GameAudioManager.Instance.PlaySound("landing");
        }

        void OnHappyEnter(AnimationsFSM pSelf, float fTime)
        {
            // Integer Random.Range excludes the upper bound, so this picks OpponentHappy1, 2 or 3.
            m_strCurrentAnimation = "OpponentHappy" + (1 + Random.Range(0, 3));
            m_pAnimation.Play(m_strCurrentAnimation);

            // A celebration drops any recorded block and adds 1.75 s before the next shot.
            m_pPlayerAnimation.obstacleSuccess = false;
            gameManager.NexShotAdditiveDelay(1.75f);
        }

        void OnHappyExec(AnimationsFSM pSelf, float fTime)
        {
        }
    }
}
