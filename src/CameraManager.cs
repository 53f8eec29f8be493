/*
 * Drives the camera's finite state machine from game events: handlers, reached as Unity messages
 * by name, set camFsm.State to a CamStates value, and the CameraStates and CameraInterpolator
 * components on the same object do the per-state work. Awake must run first, since it fetches the
 * three components the handlers use. Update runs one countdown that tells the level the first ball
 * is ready, and StartInterpolation records the current pose before switching state so the
 * interpolator can blend from it.
 */
using System;
using UnityEngine;

public class CameraManager : Manager<CameraManager>
{
	protected LevelsManager levelsManager;

    // State Machines
    protected FiniteStateMachine camFsm;	

	// Interpolation section ( used for follower ball mode )
	protected Vector3 cameraSourceOffsetTo;
	protected Vector3 cameraSourceOffsetStartInterp;
	protected float smoothSourceOffsetInterpolationTime;
	protected Vector3 cameraTargetOffsetTo;
	protected Vector3 cameraTargetOffsetStartInterp;
	protected float smoothTargetOffsetInterpolationTime;
	protected bool smoothCameraInterp = false;		
	protected float smoothSourceOffsetTimer = -1.0f;
	protected float smoothTargetOffsetTimer = -1.0f;
	protected float lastCamChangeTime = -1.0f;		

	protected CameraInterpolator cameraInterpolator;
	protected CameraStates cameraStates;

	protected float lastObstacleCamTime;

    /// <summary>
    /// Values are stored as ints in camFsm.State and cast back by CamState, so renumbering changes
    /// which state each stored int means.
    /// </summary>
    public enum CamStates
    {
        idle = 0,
        wait = 1,
        follow = 2,
        endShot = 3,
        happy = 4,
        slideshow = 5,
        freeze = 6,
		halfTime = 7,
		prepare = 8,
		cameraTest = 9,
		obstacle = 10,
		finalSuperShotIntro = 11,
		finalSuperShot = 12,
		superShotLaunchRequest = 13,
		followSuperShot = 14,
	};

    public class ShakeData
    {
        public float time;
        public float duration;
        public float intensity;
        public bool progressive;

		public ShakeData(float _time, float _duration, float _intensity, bool _progressive)
		{
			time = _time;
			duration = _duration;
			intensity = _intensity;
			progressive = _progressive;
		}
    }

    public void StartShake(ShakeData shakeData)
    {
        // SendMessage calls StartCamShake on every component of this GameObject that has it,
        // passing the shake data unchanged.
        gameObject.SendMessage("StartCamShake", shakeData);
    }

    public CamStates CamState
    {
        get { return (CamStates)camFsm.State; }
    }

	// Use this for initialization
	void Awake()
    {        
		camFsm = gameObject.GetComponent<FiniteStateMachine>();
		cameraInterpolator = gameObject.GetComponent<CameraInterpolator>();
		cameraStates = gameObject.GetComponent<CameraStates>();

		// Setupping variables
		firstShotTime = -1.0f;
		lastObstacleCamTime = -1.0f;
	}

	// Messages
	private float firstShotTime = -1.0f;
	void Update()
	{
		// Handle firstShotTimer
		if( firstShotTime > 0.0f )
		{
			firstShotTime -= TimeManager.Instance.MasterSource.DeltaTime;
			// Fires on the frame the countdown drops below zero; pinning it to 0 stops the outer
			// check from passing again, so FirstBallReady goes out once per OnPrepareFirstShot.
			// Example: 0.8 with 0.1-second frames fires after about eight frames.
			if( firstShotTime < 0.0f )
			{
				firstShotTime = 0.0f;
				LevelRoot.Instance.BroadcastMessage("FirstBallReady");
			}
		}
	}

	void OnObstacle(GameObject go)
	{
		// Obstacle shots are at least 20 seconds apart; with the initial -1, the first can only
		// happen once TotalTime passes 19.
		if( TimeManager.Instance.MasterSource.TotalTime - lastObstacleCamTime > 20f )
		{
			// Random.Range(0, 100) on ints returns 0 to 99, so only 51 to 99 pass: a 49 in 100
			// chance per eligible obstacle.
			if( UnityEngine.Random.Range(0, 100) > 50 )
			{
				// Record last Time we used an obstacle
				lastObstacleCamTime = TimeManager.Instance.MasterSource.TotalTime;
				
				// Init obstacle quake			
				cameraStates.SetObstacleTarget(go);
				camFsm.State = (int)CamStates.obstacle;
			}
		}
	}

	public void NotifyBallCollision()
	{
		cameraStates.OnBallCollision();
	}

	void OnFinishCamera()
	{
	}
	
	void OnIdleCamera(bool repeat)
	{
		cameraStates.IsRepeat(repeat);
		camFsm.State = (int)CamStates.cameraTest;
	}

	void OnSuperShotCamera()
	{
		cameraStates.IsRepeat(false);
		camFsm.State = (int)CamStates.finalSuperShot;
	}

	public void SuperShotLaunchRequest()
	{
		camFsm.State = (int)CamStates.superShotLaunchRequest;
	}

	void OnLaunch()
	{
		if(Manager<GameManager>.Get().SuperShot)
		{
			camFsm.State = (int)CamStates.followSuperShot;
		}
		else
		{
			camFsm.State = (int)CamStates.follow;
		}
	}

	void OnEndShot()
	{
		// reset race
		cameraInterpolator.SendMessage("ResetRace");

		camFsm.State = (int)CamStates.endShot;
	}

	void FinalSuperShotIntro()
	{
		camFsm.State = (int)CamStates.finalSuperShotIntro;
		cameraStates.SendMessage("StartFinalSuperShotIntroCam");
	}
	
	void OnStartSlideShow()
	{
		Debug.Log("ON START SLIDE SHOW" + camFsm);
		camFsm.State = (int)CamStates.slideshow;
		cameraStates.SendMessage("StartSlideShow");
	}
	
	void Freeze()
	{
		camFsm.State = (int)CamStates.slideshow;
	}

	void OnFinished()
	{
		camFsm.State = (int)CamStates.happy;
	}
	
	void OnHalfTimeCutScene()
	{
		camFsm.State = (int)CamStates.halfTime;
	}
	
	void OnTimeout()
	{
		camFsm.State = (int)CamStates.happy;
	}
	
	void OnNoBalls()
	{
		camFsm.State = (int)CamStates.happy;
	}
	
	void OnPrepareFirstShot()
	{
		// Delay
		firstShotTime = 0.8f;
		camFsm.State = (int)CamStates.prepare;
		// State is set to prepare, then StartInterpolation switches it to cameraTest in the same
		// call and blends over the same 0.8 seconds the first-ball countdown uses.
		StartInterpolation(CamStates.cameraTest, firstShotTime);
	}

	void OnSetup(StageInfo stageInfo)
	{
	}

	void OnStartCamera()
	{
		// Assigning only when different leaves the machine untouched if it is already in its start
		// state.
		if (camFsm.State != camFsm.startState)
			camFsm.State = camFsm.startState;
	}

    void OnLevelStarted()
    {
		levelsManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<LevelsManager>();
	}

    public void StartInterpolation(CamStates camState, float interTime)
    {
        // Pose is read before the state change and passed to the interpolator as the start of a
        // blend lasting interTime seconds.
        Vector3 currCamPos = gameObject.transform.position;
        Quaternion currCamRot = gameObject.transform.rotation;

        camFsm.State = (int)camState;

        cameraInterpolator.StartInterpolation(currCamPos, currCamRot, interTime);
    }    
}
