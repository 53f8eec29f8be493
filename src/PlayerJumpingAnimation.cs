/*
 * Drives an opponent that stands between the shooter and the basket and jumps at intervals to
 * block the ball. Broadcast game messages show or hide it, place it from the player and basket
 * positions, and record whether the ball hit it mid-jump; OnLaunchEnded turns such a hit into an
 * OnObstacle broadcast. The nested state machine, ticked from Update, alternates IDLE and JUMP,
 * lifting the figure and stretching its collider along a triangular height curve. OnLevelStarted
 * must run before OnSetup, since it creates the state machine and stores the basket position used
 * for placement.
 */
using UnityEngine;


public class PlayerJumpingAnimation : MonoBehaviour 
{
    public GameObject player = null;
    public GameObject playerGfx = null;
    public GameObject playerShadow = null;
    public GameObject shadowTarget = null;

    public GameObject springGo = null;

    AnimationsFSM m_pStateMachine = null;

    private Vector3 basketPos;

    private float frequency = 0.0f;
    private float firstFrequency = 0.0f;
    /// <summary>
    /// Peak height of a jump, set in OnSetup for each shot from the ground distance between player
    /// and basket.
    /// </summary>
    private float jumpHeight = 1.0f;

    private bool obstacleSuccess = false;
    private bool basketDone = false;

    /// <summary>
    /// jumpSoundToPlay tracks whether the spring is currently raised; springSndPlayed limits the
    /// small spring sound to one play per rise.
    /// </summary>
    private bool jumpSoundToPlay = false;
    private bool springSndPlayed = false;

    public void OnStart()
    {
        m_pStateMachine = new AnimationsFSM(this, player.animation, transform.position);
    }

    public enum State
    {
        VOID = -1,
        IDLE = 0,
        JUMP,
        HAPPY,
    }

    public void SetState(State eState)
    {
        m_pStateMachine.State = eState;
    }

    void Update()
    {
        if (playerGfx.activeSelf && m_pStateMachine != null)
        {
            m_pStateMachine.Update();
            playerShadow.transform.position = new Vector3(shadowTarget.transform.position.x, 0.075f, shadowTarget.transform.position.z);
            playerShadow.transform.localScale = Vector3.one + 2.0f * Vector3.one * shadowTarget.transform.position.y * 0.05f;

            // Edge detection on the spring height with a 0.15 threshold: the flag turns on when
            // the spring rises above it and off when it drops back to or below it. Outside IDLE
            // and JUMP the flag is forced off.
            if (m_pStateMachine.State == State.IDLE || m_pStateMachine.State == State.JUMP)
            {
                if (!jumpSoundToPlay)
                {
                    if (springGo.transform.position.y > 0.15f)
                    {
                        jumpSoundToPlay = true;
                    }
                }
                else
                {
                    if (springGo.transform.position.y <= 0.15f)
                    {
                        jumpSoundToPlay = false;
                    }
                }
            }
            else
            {
                jumpSoundToPlay = false;
            }

            if (jumpSoundToPlay)
            {
                if (!springSndPlayed)
                {
                    springSndPlayed = true;
                    GameAudioManager.Instance.PlaySound("small_spring");
                }
            }
            else
            {
                springSndPlayed = false;
            }
        }
    }

    private void OnLevelStarted()
    {
        OnStart();

        playerGfx.SetActive(false);
        playerShadow.SetActive(false);

        // Stored once per level; OnSetup measures the jump distance from this position.
        basketPos = GameObject.FindGameObjectWithTag("Basket").transform.position;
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

    private void OnMissed()
    {
        // A miss starts the celebration, which stops the jump cycle until a later setup finds
        // HAPPY and restarts IDLE.
        m_pStateMachine.State = State.HAPPY;
    }    
    
    private void FinalSuperShotIntro()
    {
        playerGfx.SetActive(false);
        playerShadow.SetActive(false);
    }

    private void OnBallHitJumpingPlayer()
    {
        // Only hits during JUMP count as a block, but the interception sound plays for any hit.
        if (m_pStateMachine.State == State.JUMP)
        {
            obstacleSuccess = true;
        }
        GameAudioManager.Instance.PlaySound("interception");
    }

    private void OnBasket(bool perfect)
    {
        basketDone = true;
    }

    private void OnLaunchEnded()
    {
        if (m_pStateMachine.State == State.IDLE || m_pStateMachine.State == State.JUMP)
        {
            // A block is announced only if the ball hit during a jump and the same launch scored
            // no basket.
            if (obstacleSuccess && !basketDone)
            {
                LevelRoot.Instance.BroadcastMessage("OnObstacle", this.gameObject);
            }
        }
    }

    private void PrepareForObstacleCam()
    {
        m_pStateMachine.State = State.HAPPY;
    }

    private void OnSetup(StageInfo stageInfo)
    {
        // Same scheme as the basket obstacle: index 0 must exist, a value of zero or less hides
        // the figure, and a second entry becomes the repeat wait.
        frequency = stageInfo.ObstacleJumpingFrequency[0];
        if (frequency > 0.0f)
        {
            
            if (stageInfo.ObstacleJumpingFrequency.Length > 1)
            {
                firstFrequency = stageInfo.ObstacleJumpingFrequency[0];
                frequency = stageInfo.ObstacleJumpingFrequency[1];
            }
            else
            {
                firstFrequency = frequency;
            }

            playerGfx.SetActive(true);
            playerShadow.SetActive(true);
            Vector3 playerPos = Manager<GameManager>.Get().PlayerPosition;

            Vector3 delta = basketPos - playerPos;
            // Height is dropped from the offset so the distance is measured along the ground.
            delta.y = 0.0f;
            float distance = delta.magnitude;
            // Jump height grows from 1.5 at 3 units to 5 at 13 units and beyond. At distance 8,
            // the clamp gives 0.5 and the height is 3.25.
            jumpHeight = 1.5f + 3.5f * Mathf.Clamp((distance - 3.0f) * 0.1f, 0.0f, 1.0f);

            // Stands 55% of the way from player to basket, raised 0.15, and faces the player's
            // ground point.
            transform.position = playerPos + delta * 0.55f + Vector3.up * 0.15f;

            transform.LookAt(new Vector3(playerPos.x, 0.0f, playerPos.z), Vector3.up);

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
        }

        basketDone = false;
        obstacleSuccess = false;
    }

    class AnimationsFSM : DALTETEC.Core.FSM.Object<AnimationsFSM, State>
    {
        private GameManager gameManager = null;
        PlayerJumpingAnimation m_pPlayerAnimation = null;
        Animation m_pAnimation = null;

        float stateEnterTime = 0.0f;

        string m_strCurrentAnimation = null;

        public bool firstTime = false;

        bool soundPlayed = false;

        public AnimationsFSM(PlayerJumpingAnimation pPlayerAnimation, Animation pAnimation, Vector3 _pos)
        {
            m_pPlayerAnimation = pPlayerAnimation;
            m_pAnimation = pAnimation;

            //Initialize the states/methods that handle their transitions
            Function ignore = (AnimationsFSM a, float b) => { return; };
            AddState(State.VOID, ignore, ignore, ignore);
            AddState(State.IDLE, OnIdleEnter, OnIdleExec, OnIdleExit);
            AddState(State.JUMP, OnJumpEnter, OnJumpExec, OnJumpExit);
            AddState(State.HAPPY, OnHappyEnter, OnHappyExec, ignore);

            //Start out in the void state which isn't meaningful but may help with instrumentation
            //(no transitions are made into the void state)
            State = State.VOID;

            m_pAnimation["OpponentHappy1"].speed = 1.25f;
            m_pAnimation["OpponentHappy2"].speed = 1.25f;
            m_pAnimation["OpponentHappy3"].speed = 1.25f;

            gameManager = Manager<GameManager>.Get();
        }

        void OnIdleEnter(AnimationsFSM pSelf, float fTime)
        {
            stateEnterTime = fTime;
            m_pAnimation["JumpingStay"].speed = 1.4f;
            m_pAnimation.CrossFade("JumpingStay", 0.35f);
        }

        void OnIdleExec(AnimationsFSM pSelf, float time)
        {
            if (gameManager.GameState == GameManager.GameStates.Aiming ||
                gameManager.GameState == GameManager.GameStates.Shot)
            {
                float waitTime = m_pPlayerAnimation.frequency;
                if (firstTime)
                {
                    waitTime = m_pPlayerAnimation.firstFrequency;
                }

                // Unlike the basket obstacle, there is no backboard check: the jump starts as soon
                // as the wait passes while aiming or during a shot.
                if (time - stateEnterTime > waitTime)
                {
                    State = State.JUMP;
                }
            }
        }

        void OnIdleExit(AnimationsFSM self, float time)
        {
            firstTime = false;
        }

        void OnJumpEnter(AnimationsFSM pSelf, float fTime)
        {
            m_pAnimation["Jumping"].speed = 1.0f;
            m_pAnimation.CrossFade("Jumping", 0.35f);
            soundPlayed = false;
        }

        void OnJumpExec(AnimationsFSM pSelf, float fTime)
        {
            // The big spring sound plays once per jump, when the clip reaches a quarter of its
            // length.
            if (!soundPlayed)
            {
                if (m_pAnimation["Jumping"].normalizedTime >= 0.25f)
                {
                    GameAudioManager.Instance.PlaySound("big_spring");    
                    soundPlayed = true;
                }
            }




            // Height curve over the clip: nothing until normalizedTime 0.2, a linear rise to full
            // height by 0.475, a linear fall by 0.75, then ground. At 0.3375, y = 0.1375 / 0.275 =
            // 0.5, which is half of jumpHeight.
            float y = Mathf.Clamp(m_pAnimation["Jumping"].normalizedTime - 0.2f, 0.0f, 1.0f);
            if (y < 0.275f / 1.0f)
            {
                y /= (0.275f / 1.0f);
            }
            else if (y < 0.55f / 1.0f)
            {
                y = 1.0f - ((y - 0.275f / 1.0f) / (0.275f / 1.0f));
            }
            else
            {
                y = 0.0f;
            }

            m_pPlayerAnimation.transform.position = new Vector3(m_pPlayerAnimation.transform.position.x, y * m_pPlayerAnimation.jumpHeight, m_pPlayerAnimation.transform.position.z);

            CapsuleCollider pCapsule = m_pPlayerAnimation.playerGfx.GetComponent<CapsuleCollider>();
            // The collider is lengthened and shifted along local Z in step with the jump; at y = 0
            // this gives the rest values 1.2 and 2.2 that OnJumpExit restores.
            pCapsule.center = new Vector3(0.0f, 0.0f, 1.2f + y * 2.2f * (m_pPlayerAnimation.jumpHeight / 2.0f));
            pCapsule.height = 2.2f + y * 0.5f * (m_pPlayerAnimation.jumpHeight / 2.0f);

            if (m_pAnimation["Jumping"].normalizedTime >= 1.0f)
            {
                State = State.IDLE;
            }
        }

        void OnJumpExit(AnimationsFSM pSelf, float fTime)
        {
            // Puts the collider and the figure's height back to rest when leaving JUMP.
            CapsuleCollider pCapsule = m_pPlayerAnimation.playerGfx.GetComponent<CapsuleCollider>();
            pCapsule.center = new Vector3(0.0f, 0.0f, 1.2f);
            pCapsule.height = 2.2f;
            m_pPlayerAnimation.transform.position = new Vector3(m_pPlayerAnimation.transform.position.x, 0.0f, m_pPlayerAnimation.transform.position.z);
        }

        void OnHappyEnter(AnimationsFSM pSelf, float fTime)
        {
            // Integer Random.Range excludes 3, so one of the three happy clips is cross-faded in.
            m_strCurrentAnimation = "OpponentHappy" + (1 + Random.Range(0, 3));
            m_pAnimation.CrossFade(m_strCurrentAnimation, 0.35f);

            // Entering HAPPY, from a miss or from PrepareForObstacleCam, drops any recorded block
            // and delays the next shot by 1.75 s.
            m_pPlayerAnimation.obstacleSuccess = false;
            gameManager.NexShotAdditiveDelay(1.75f);
        }

        void OnHappyExec(AnimationsFSM pSelf, float fTime)
        {
        }
    }
}
