/*
 * Drives the physical ball through one shot cycle. Level messages freeze and hide it between shots
 * and place it at the player. On launch it is unfrozen and given an impulse computed from the
 * InputManager's start and input positions. While aiming, Update predicts where the current input
 * would carry the ball at basket height and passes a sideways correction back to the InputManager.
 * After launch, Update ends the shot 0.2 s after first ground contact or 5 s after launch, and
 * reports a miss if no result was set. gameManager is assigned only in Start, so handlers that
 * read it rely on Start having run.
 */
using UnityEngine;


public class Ball : MonoBehaviour
{
    public enum BallCommentType
    {
        hitTarget, hitBackPlane, hitPost, missLeft, missRight, missWideLeft, missWideRight, tooShort
    }

    /// <summary>
    /// Outcome of the current shot. OnSetup resets it to nothing, and a shot that ends while it is
    /// still nothing is reported as lost and missed.
    /// </summary>
    public enum ShootResultInfo
    {
        nothing,
        basket,
        perfect_basket
    }

    public Texture NormalTrailTexture;
    public Texture FlameTrailTexture;
    public AudioClip[] bounceClips;
    public AudioClip ironClip;
    public AudioClip backboardClip;
    public GameObject fxFireEffect;
    public GameObject fxSuperShotEffect;
    public AudioClip kickFiredSnd;
    
    private GameManager gameManager;
    private InputManager inputManager;
    private ShootResultInfo shootResult = ShootResultInfo.nothing;
    /// <summary>
    /// Master-clock time of the last launch, or -1 when no launched shot is being timed. Update
    /// ends the shot 5 s after this.
    /// </summary>
    private float lastShootTime = -1;
    public ShootResultInfo ShootResult{
        get {  return shootResult; }
        set { shootResult = value; }
    }

    /// <summary>
    /// Master-clock time of the first ground contact of the current shot, or -1 before it. Later
    /// bounces do not move it.
    /// </summary>
    private float groundHitTime = -1;
    private TrailRenderer trailRenderer;

    private ParticleSystem fireEffect = null;
    private ParticleSystem superShotEffect = null;

    private AudioSource fireSource;
    /// <summary>
    /// Together with lastShootTime this gates Update's end-of-shot checks. It stays true from
    /// launch until a shot ends.
    /// </summary>
    bool launchActive = true;

    /// <summary>
    /// Ensures BallTrajectory.Initialize runs once, on the first aiming frame that has input ready.
    /// </summary>
    bool isTrajectoryInitialized = false;
    GameObject basket;
    Vector3 shootDir;
    Vector3 launcheStartVel;

    /// <summary>
    /// Readies the ball for a new shot: frozen, collider and mesh off, and placed at the player's
    /// XZ position at height 0.17. It also clears the result and both timers, and starts or clears
    /// the fire effect from the combo count.
    /// </summary>
    void OnSetup(StageInfo kStageInfo)
    {
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        collider.enabled = false;
        GetComponent<MeshRenderer>().enabled = false;

        Vector3 playerPos = gameManager.PlayerPosition;
        transform.position = new Vector3(playerPos.x, 0.17f, playerPos.z);
        
        shootResult = ShootResultInfo.nothing;
        lastShootTime = -1;

        groundHitTime = -1;

        trailRenderer.enabled = false;
        Debug.Log("***************************** BALL ONSETUP " + gameManager.ComboCounter);
        // A combo of 4 starts the fire particles. StartFireEffect switches the trail to the flame
        // texture only from 5 upward.
        if (gameManager.ComboCounter >= 4)
        {
            StartFireEffect();
        }
        else
        {
            ClearFireEffect();
        }
    }
    void OnFinished()
    {
    }
    void OnHalfTimeCutScene()
    {
        ClearFireEffect();
    }
    void OnTimeout()
    {
        ClearFireEffect();
    }
	void FinalSuperShotIntro()
	{
		GetComponent<MeshRenderer>().enabled = false;
	}
    /// <summary>
    /// Hides and freezes the ball like OnSetup, but leaves the shot result, launch time, trail and
    /// effects unchanged.
    /// </summary>
    void OnReset()
    {
        collider.enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        groundHitTime = -1;
    }
    void OnLaunch()
    {
        BasketTrigger.ResetTrigger();
        launchActive = true;
        // During a super shot the trail stays off and the super-shot particles started below are
        // shown instead.
        trailRenderer.enabled = !gameManager.SuperShot;
        rigidbody.constraints = RigidbodyConstraints.None;
        rigidbody.transform.position = inputManager.BallStartPos;
        // Velocity is zeroed so the impulse alone sets the launch speed; the velocity gained is
        // launcheStartVel divided by the rigidbody's mass.
        rigidbody.velocity = new Vector3();
        // Facing the basket on the ground plane makes transform.right horizontal and perpendicular
        // to the shot direction, which the spin below depends on.
        gameObject.transform.LookAt(new Vector3(basket.transform.position.x, 0, basket.transform.position.z));
        collider.enabled = true;
        GetComponent<MeshRenderer>().enabled = true;

        launcheStartVel = Utils.ComputeStartVel(inputManager.BallStartPos, inputManager.LaunchInputPos);
        lastShootTime = TimeManager.Instance.MasterSource.TotalTime;
        renderer.castShadows = false;
        rigidbody.AddForce(launcheStartVel, ForceMode.Impulse);
        // Spin about -right grows with the upward launch speed. An upward component of 5 asks for
        // 500, which Unity clamps to the rigidbody's maxAngularVelocity.
        rigidbody.angularVelocity = -transform.right * 100 * launcheStartVel.y;
        GameAudioManager.Instance.PlaySound("launch");
        if (gameManager.SuperShot)
        {
            StartSuperShotEffect();
        }
    }
    GameObject fakeBall;
    CameraManager cameraManager;
    /// <summary>
    /// Resolves scene objects by tag. It creates two AudioSources: a looping one for the fire
    /// sound, and one for impact clips with linear falloff out to 100 units.
    /// </summary>
    void Awake()
    {
        inputManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<InputManager>();
        basket = GameObject.FindGameObjectWithTag("Basket");

        trailRenderer = gameObject.GetComponent<TrailRenderer>();

        fireSource = gameObject.AddComponent<AudioSource>();
        fakeBall = GameObject.FindGameObjectWithTag("Players").GetComponent<PlayersManager>().playerGo.GetComponent<PlayerAnimation>().fakeBall;
        cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraManager>();
        fireSource.playOnAwake = false;
        fireSource.volume = 1f;
        fireSource.loop = true;
        fireSource.clip = kickFiredSnd;

        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.volume = 1f;
        audioSource.minDistance = 0;
        audioSource.maxDistance = 100;        
        audioSource.rolloffMode = AudioRolloffMode.Linear;

        groundHitTime = -1;

        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        collider.enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
    }



    void FreezeAll()
    {
        GetComponent<MeshRenderer>().enabled = false;
        collider.enabled = false;
    }
    void FirstBallReady()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }
    void OnPrepareFirstShot()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }
    void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("Managers").GetComponentInChildren<GameManager>();
    }
    /// <summary>
    /// Keeps the fire particles on the ball, or on the player's fakeBall while the ball mesh is
    /// hidden. This runs before the pause check, so it continues during a pause.
    /// </summary>
    void Update()
    {
        if (fireEffect != null && fireEffect.isPlaying)
        {
            if (renderer.enabled)
            {
                fireEffect.transform.position = transform.position;
            }
            else
            {
                fireEffect.transform.position = fakeBall.transform.position;
            }
        }

        if (TimeManager.Instance.MasterSource.IsPaused)
        {
            return;
        }

        // Aim assist: when the predicted point at basket height lies horizontally past the basket
        // and the input is more than 0.5 above the basket, a signed angle is sent to
        // InputManager.InputCorrection. Otherwise it sends 0.
        if (gameManager.GameState == global::GameManager.GameStates.Aiming && inputManager.InputPosReady)
        {
            if (!isTrajectoryInitialized)
            {
                gameObject.GetComponent<BallTrajectory>().Initialize();
                isTrajectoryInitialized = true;
            }

            // Get the vector to make a correction
            Vector3 startVel = Utils.ComputeStartVel(inputManager.BallStartPos, inputManager.LaunchInputPos);
            System.Nullable<Vector3> pred = Utils.PredictPosByY(inputManager.BallStartPos, startVel, basket.transform.position.y);
            float correction = 0;
            if (pred != null)
            {
                Vector3 predPos = (Vector3)pred;

                // There are problems with height jumpers and the correction. The corrections
                // need to be only in the XZ plane, no matter the y values.
                predPos.y = 0.0f;
                // Same fix for the basket position and the predicted spot
                Vector3 diff = basket.transform.position - inputManager.BallStartPos;
                float basketDistanceH = new Vector3(diff.x, 0.0f, diff.z).magnitude;
                Vector3 predDiff = predPos - inputManager.BallStartPos;
                float newPredFromBallDistanceH = new Vector3(predDiff.x, 0.0f, predDiff.z).magnitude;
                if (newPredFromBallDistanceH > basketDistanceH)
                {
                    if (inputManager.LaunchInputPos.y > basket.transform.position.y + 0.5f)
                    {
                        // Weight of the correction. The horizontal overshoot minus 0.35 is scaled
                        // by 2.5 and clamped to 0..1. An overshoot of 0.55 gives (0.2)*2.5 = 0.5;
                        // 0.35 or less gives 0; 0.75 or more gives 1.
                        correction = Mathf.Clamp01((newPredFromBallDistanceH - basketDistanceH - 0.35f) * 5.0f / 2.0f);
                        diff.y = 0.0f;
                        // Builds a target 0.6 from the basket, rotated by the angle between the
                        // horizontal basket direction and forward. The rotation turns about +up
                        // when the ball starts at positive x and about -up otherwise. The target's
                        // z is then fixed at 11.8.
                        Quaternion rot = Quaternion.AngleAxis(Vector3.Angle(diff.normalized, Vector3.forward), inputManager.BallStartPos.x > 0 ? Vector3.up : -Vector3.up);
                        Vector3 correctedBasketPos = basket.transform.position + rot * (Vector3.forward * 0.6f);
                        correctedBasketPos.z = 11.8f;
                        Vector3 correctedBasketDiff = correctedBasketPos - inputManager.BallStartPos;
                        correctedBasketDiff.y = 0.0f;
                        // The correction is the horizontal angle between the basket and that
                        // shifted target, times the weight. Starts at negative x flip the sign so
                        // the correction mirrors across the x = 0 line.
                        correction = Vector3.Angle(diff, correctedBasketDiff) * correction;

                        if (inputManager.BallStartPos.x < 0)
                        {
                            correction = -correction;
                        }
                    }
                }
            }

            inputManager.InputCorrection(correction);
        }

        // No timed shot and no active launch means there is nothing to end.
        if (lastShootTime < 0 && !launchActive)
        {
            return;
        }

        bool ended = false;
        float elTime = TimeManager.Instance.MasterSource.TotalTime;
        // A shot ends 0.2 s after its first ground contact.
        if (groundHitTime > 0 && elTime - groundHitTime > 0.2f)
        {
            groundHitTime = -1;
            ended = true;
        }
        // A shot also ends 5 s after launch if the ground rule has not ended it first.
        if (lastShootTime > 0 && elTime - lastShootTime > 5)
        {
            lastShootTime = -1;
            ended = true;
        }
        // The end is broadcast once and both timers are cleared. Scoring code must set ShootResult
        // before this point, or the shot also counts as lost and missed.
        if (ended)
        {
            launchActive = false;
            LevelRoot.Instance.BroadcastMessage("OnLaunchEnded");
            lastShootTime = -1;
            if (shootResult == ShootResultInfo.nothing)
            {
                gameManager.SendMessage("OnBallLost");
                gameManager.SendMessage("OnMissed");
            }
        }
    }

    /// <summary>
    /// Creates the super-shot particles once, parented to the ball at its local origin so they move
    /// with it, and reuses them afterwards. Does nothing if no prefab is assigned.
    /// </summary>
    public void StartSuperShotEffect()
    {
        if (fxSuperShotEffect == null)
        {
            return;
        }

        if (superShotEffect == null)
        {
            superShotEffect = (Instantiate(fxSuperShotEffect) as GameObject).GetComponent<ParticleSystem>();
            superShotEffect.transform.parent = transform;
            superShotEffect.transform.localPosition = new Vector3();
        }

        superShotEffect.Play();
    }

    /// <summary>
    /// Stop lets particles already emitted fade out, while the Clear variant below also removes
    /// them at once.
    /// </summary>
    public void StopSuperShotEffect()
    {
        if (superShotEffect == null)
        {
            return;
        }

        superShotEffect.Stop();
    }

    public void ClearSuperShotEffect()
    {
        if (superShotEffect == null)
        {
            return;
        }

        superShotEffect.Stop();
        superShotEffect.Clear();
    }

    /// <summary>
    /// The fire particles are not parented to the ball; Update moves them each frame. The looping
    /// fire sound starts with them. The trail texture changes only at combo 5 or more.
    /// </summary>
    public void StartFireEffect()
    {
        Debug.Log("*** StartFireEffect *** ");
        if (fxFireEffect == null)
        {
            return;
        }

        if (trailRenderer && gameManager.ComboCounter >= 5)
        {
            trailRenderer.material.mainTexture = FlameTrailTexture;            
        }

        if (fireEffect == null)
        {
            fireEffect = (Instantiate(fxFireEffect) as GameObject).GetComponent<ParticleSystem>();
        }

        fireEffect.Play();
        GameAudioManager.Instance.Play3DSound(fireSource);
    }

    /// <summary>
    /// Restores the normal trail texture and stops the looping fire sound along with the particles.
    /// </summary>
    public void StopFireEffect()
    {
        if (fireEffect == null)
        {
            return;
        }
        if (trailRenderer)
        {
            trailRenderer.material.mainTexture = NormalTrailTexture;            
        }
        fireEffect.Stop();
        fireSource.Stop();
    }

    public void ClearFireEffect()
    {
        Debug.Log("*** ClearFireEffect ***");
        if (fireEffect == null)
        {
            return;
        }
        if (trailRenderer)
        {
            trailRenderer.material.mainTexture = NormalTrailTexture;            
        }

        fireEffect.Stop();
        fireEffect.Clear();
        fireSource.Stop();
    }

    AudioSource audioSource;

    /// <summary>
    /// Collisions are ignored while the ball is hidden. Any visible contact stops the super-shot
    /// particles and notifies the camera before the surface is checked.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        string hitName = collision.transform.name;
        if (!renderer.enabled)
        {
            return;
        }

        StopSuperShotEffect();
		Manager<CameraManager>.Get().NotifyBallCollision();
    	
        if (hitName.Equals("GroundCollider"))
        {
            PlayBallBounceSnd();

            // Only the first ground contact records the time and hides the trail, so the 0.2 s end
            // countdown starts at the first bounce.
            if (groundHitTime < 0)
            {
                groundHitTime               = TimeManager.Instance.MasterSource.TotalTime;
                trailRenderer.enabled       = false;
            }
        }
        else if (
            collision.gameObject.CompareTag("Iron")
            )
        {
            PlayBallOnIronSnd();
        }

        else if (
            collision.gameObject.CompareTag("Backboard")
            )
        {
            PlayBallOnBackboardSnd();
            Vector3 h_vel = new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z);
            // Slow rebounds, with horizontal speed under 7, are bent a fifth of the way toward the
            // basket. The lerp mixes unit vectors without renormalising, so the speed can drop
            // slightly when the two directions differ.
            if (h_vel.magnitude < 7)
            {
                Vector3 dir = basket.transform.position - transform.position;
                dir.Normalize();
                rigidbody.velocity = rigidbody.velocity.magnitude * Vector3.Lerp(rigidbody.velocity.normalized, dir, 0.2f);
            }
        }
        else if (collision.gameObject.name.Equals("player"))
        {
            LevelRoot.Instance.BroadcastMessage("OnBallHitJumpingPlayer", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Bounce sounds are skipped in the obstacle, halfTime and happy camera states. Otherwise a
    /// random entry of bounceClips is played, since Random.Range with int bounds excludes Length.
    /// </summary>
    void PlayBallBounceSnd()
    {
        if (cameraManager.CamState == CameraManager.CamStates.obstacle || cameraManager.CamState == CameraManager.CamStates.halfTime || cameraManager.CamState == CameraManager.CamStates.happy)
        {
            return;
        }
        GameAudioManager.Instance.Play3DSound(audioSource, bounceClips[UnityEngine.Random.Range(0, bounceClips.Length)]);
    }
    void PlayBallOnIronSnd()
    {
        Debug.Log("*** PlayBallOnIronSnd ***");
        GameAudioManager.Instance.Play3DSound(audioSource, ironClip);
    }
    void PlayBallOnBackboardSnd()
    {
        Debug.Log("*** PlayBallOnBackboardSnd ***");
        GameAudioManager.Instance.Play3DSound(audioSource, backboardClip);
    }
}
