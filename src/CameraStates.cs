/*
 * Drives the game camera through a set of states, each handled by an Enter, Exec and Exit method
 * that takes a time value. LateUpdate calls ForceUpdate on the FiniteStateMachine found on the
 * same object in Start. Awake finds the ball, players and basket by tag. OnLevelStarted caches the
 * managers that most states use, and OnSetup stores the ball and basket positions that the shot
 * framing reads. The states share stateEnterTime, actionTaken and the prepare start and end poses,
 * so each Enter resets whatever its Exec relies on.
 */
using UnityEngine;

using DALTETEC.Math;

public class CameraStates : MonoBehaviour {
	
	/// <summary>
	/// Holds the time a state began, taken from the master TotalTime or from the time argument.
	/// Exec methods subtract it to get elapsed time. OnReset sets it to -1, which OnHappyCameraExec
	/// treats as "not started".
	/// </summary>
	protected float stateEnterTime = -1.0f;
	/// <summary>
	/// These idle offsets are measured in the frame built by SetupIdleCamera: x points to the side,
	/// y points up, and z follows the horizontal ball-to-basket direction.
	/// </summary>
	public Vector3 IdleSourceOffset = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 IdleTargetOffset = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 IdlePivot = new Vector3(0.0f, 0.0f, 0.0f);

	public Vector3 happySourceOffset;
	public Vector3 happyTargetOffset;
	public Vector3 halfTimeSourceOffset;
	public Vector3 prepareSourceOffset;
	public Vector3 prepareTargetOffset;
	public Vector3 obstacleSourceOffset;
	public Vector3 obstacleTargetOffset;
	/// <summary>
	/// This is the end pose, relative to obstacleTarget, that OnObstacleCameraExec eases toward
	/// from the pose set on entry.
	/// </summary>
	public Vector3 obstacleSourceOffsetTo;
	public Vector3 obstacleTargetOffsetTo;
	public Vector3 superShotSourceOffset;
	public Vector3 superShotTargetOffset;

	/// <summary>
	/// Assigned in Start. LateUpdate, OnBallCollision and OnBasket dereference it, so they need
	/// Start to have run first.
	/// </summary>
	protected FiniteStateMachine camFsm;

	protected GameObject ball;
	protected GameObject players;
	protected GameObject basket;

	protected Vector3 shootDir;
	protected Vector3 prevShootDir;

	protected LevelsManager levelsManager;

	protected GameManager gameManager;

	protected float endCamFollowSpeed;

	/// <summary>
	/// Written by SetupIdleCamera as the camera position and the point it looks at.
	/// </summary>
	protected Vector3 worldSource, worldTarget;

	protected float sourceMaxVel;
	protected float targetMaxVel;

	protected bool ballIsGoingDown;

	/// <summary>
	/// These numbers are appended to "camera_show" to form animation clip names. The set is chosen
	/// by scene name in OnSlideshowCameraEnter.
	/// </summary>
	protected int[] slideShowCameras;
	protected int slideShowIdx;

	protected GameAudioManager soundsManager;
	protected InputManager inputManager;
	/// <summary>
	/// Set by StartSlideShow and cleared on reset and on slideshow entry. While it is false,
	/// OnSlideshowCameraExec does nothing.
	/// </summary>
	protected bool canStart;
	protected bool interfacePlayPressed;

	/// <summary>
	/// Hold the current shake request. StartCamShake writes these fields and ResetNoise restores
	/// their defaults.
	/// </summary>
	protected Vector3 noise;
	protected float noiseTimer = -1.0f;
	protected float noiseIntensity = 1.0f;
	protected float noiseDuration = 1.0f;
	protected bool noiseProgressive;
	/// <summary>
	/// One-shot latch so that a timed action in an Exec method fires once per state entry. The
	/// matching Enter methods clear it.
	/// </summary>
	protected bool actionTaken;

	/// <summary>
	/// These public defaults are overwritten by OnPrepareShotEnter according to the shot distance.
	/// </summary>
	public float lookAtFactor = 0.5f;
	public float camPosFactor = 0.5f;

	public float orthoDistance = 8.0f;
	public float camPosY = 2.0f;

	/// <summary>
	/// Captured in OnSetup and read in OnPrepareShotEnter, so OnSetup has to run before a shot is
	/// framed.
	/// </summary>
	protected Vector3 ballPos;
	protected Vector3 basketPos;

	/// <summary>
	/// The start and end poses for the prepare-shot and super-shot states. Their Exec methods lerp
	/// from prepareSource and prepareRot to prepareSourceTo and prepareRotTo.
	/// </summary>
	protected Vector3 prepareSource;
	protected Quaternion prepareRot;

	protected Vector3 prepareSourceTo;
	protected Quaternion prepareRotTo;

	/// <summary>
	/// Set through IsRepeat. OnPrepareShotEnter reads it to decide whether the camera starts at its
	/// final pose.
	/// </summary>
	protected bool isRepeat;

    /// <summary>
    /// Has to be assigned with SetObstacleTarget before OnObstacleCameraEnter, which dereferences
    /// it.
    /// </summary>
    private GameObject obstacleTarget;

	public Vector3 ShootDir{
		get{return shootDir;}
	}

	private void ResetNoise(){
		noise = new Vector3(0.0f, 0.0f, 0.0f);
		noiseTimer = -1.0f;
		noiseIntensity = 1.0f;
		noiseDuration = 1.0f;
		noiseProgressive = false;
	}

	public void StartCamShake(CameraManager.ShakeData shakeData){
		
		// A new shake is ignored only if it starts before the current one ends and is also weaker.
		// Example: noiseTimer 5 and intensity 1; a shake at time 4 with intensity 0.5 is dropped,
		// but one with intensity 2 replaces the current shake.
		if(shakeData.time - noiseTimer < 0.0f && shakeData.intensity < noiseIntensity) return;

		// noiseTimer stores when the shake ends, not when it starts.
		noiseTimer = shakeData.time + shakeData.duration;
		noiseIntensity = shakeData.intensity;

		noiseProgressive = shakeData.progressive;
		noiseDuration = shakeData.duration;
	}

	protected void SetupIdleCamera(){

		// The y component is zeroed so the frame stays level whatever the height difference
		// between ball and basket.
		Vector3 _ShootDir = basket.transform.position - ball.transform.position;
		_ShootDir.y = 0.0f;
		_ShootDir.Normalize();

		shootDir = _ShootDir;

		// Gives the horizontal side axis. For a shot direction of (0,0,1), Cross(up, dir) is
		// (1,0,0).
		Vector3 _ShootDirNormal = Vector3.Cross(Vector3.up, _ShootDir);

		DALTETECMatrix4x4 tmpMatrix;
		tmpMatrix = new DALTETECMatrix4x4();
		tmpMatrix.xAxis = _ShootDirNormal;
		tmpMatrix.yAxis = Vector3.up;
		tmpMatrix.zAxis = _ShootDir;
				
		// Places the frame origin at the ball plus IdlePivot taken along the frame axes, so the
		// source and target offsets below are measured from that pivot.
		tmpMatrix.position = ball.transform.position + tmpMatrix * IdlePivot;
		
		worldSource = tmpMatrix * IdleSourceOffset;
		worldTarget = tmpMatrix * IdleTargetOffset;
		
		gameObject.transform.position = worldSource;
		gameObject.transform.LookAt(worldTarget);
	}

	/// <summary>
	/// Needs an object tagged LevelsManager to exist, because GetComponent is called straight on
	/// the lookup result.
	/// </summary>
	private void Awake(){
		ball = GameObject.FindGameObjectWithTag("Ball");
		players = GameObject.FindGameObjectWithTag("Players");
		basket = GameObject.FindGameObjectWithTag("Basket");

		levelsManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<LevelsManager>();

		ResetNoise();
	}

	private void Start(){
		camFsm = gameObject.GetComponent<FiniteStateMachine>();
	}

	/// <summary>
	/// Running in LateUpdate lets the camera states see positions already moved by this frame's
	/// Update calls.
	/// </summary>
	private void LateUpdate(){
		camFsm.ForceUpdate();
	}

	/// <summary>
	/// Uses gameManager, so OnLevelStarted must have run before this.
	/// </summary>
	private void OnReset(){
		animation.Stop();
		stateEnterTime = -1f;
		canStart = false;
		gameManager.enableTime = true;
	}

	private void OnInterfacePlayPressed(){
		interfacePlayPressed = true;
	}

	/// <summary>
	/// Caches gameManager and soundsManager, which most state methods use. Those states cannot run
	/// before this has been called.
	/// </summary>
	private void OnLevelStarted(){
		gameManager = GameObject.FindGameObjectWithTag ("GameManagers").GetComponent<GameManager> ();
		soundsManager = GameObject.FindGameObjectWithTag ("GameManagers").GetComponent<GameAudioManager> ();
		inputManager = GameObject.FindGameObjectWithTag ("LevelsManager").GetComponent<InputManager>();

		gameManager.FlashesSpeed = GameManager.StadiumFlashesSpeed.NORMAL;
		gameManager.FlashesCategory = GameManager.StadiumFlashesCategory.ALL_STADIUM;
		
	}

	/// <summary>
	/// Sets the clip paused on entry playing at speed 1 and raises canStart, so Exec starts cycling
	/// through the clips.
	/// </summary>
	private void StartSlideShow(){
		animation["camera_show" + slideShowCameras[slideShowIdx]].speed = 1;
		animation.Play("camera_show" + slideShowCameras[slideShowIdx]);
		canStart = true;
	}


	public void OnSlideshowCameraEnter(float time){
		Debug.Log("SlideShowCamera enter");
		
		camera.fieldOfView = 60f;

		animation.Stop();
		canStart = false;
		
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;

		// The clip set is picked by the loaded scene name.
		switch(Application.loadedLevelName){
			case "level_1": slideShowCameras = new int[] { 1, 2, 3} ; break;
			case "level_2": slideShowCameras = new int[] { 4, 5, 6} ; break;
			case "level_3": slideShowCameras = new int[] { 7, 8, 9} ; break;
		}

		slideShowIdx = 0;
		// With speed 0, Play followed by Sample poses the camera on the clip's first frame without
		// advancing it until StartSlideShow.
		animation["camera_show" + slideShowCameras[slideShowIdx]].speed = 0f;
		animation.Play( "camera_show" + slideShowCameras[slideShowIdx] );
		animation.Sample();

		interfacePlayPressed = false;
	}

	public void OnSlideshowCameraExec(float time){
		
		if(!canStart || TimeManager.Instance.MasterSource.IsPaused) return;
		
		// When the current clip reaches its end, the next one plays and the index wraps. With
		// three clips, index 2 becomes 3, which resets to 0.
		if(animation["camera_show" + slideShowCameras[slideShowIdx]].normalizedTime >= 1.0f){
			slideShowIdx++;
		
			if(slideShowIdx >= slideShowCameras.Length) slideShowIdx = 0;
			
			animation["camera_show" + slideShowCameras[slideShowIdx]].speed = 1;
			animation.Play("camera_show" + slideShowCameras[slideShowIdx]);
		}
	}


	public void OnSlideshowCameraExit(float time){
		camera.fieldOfView = 50f;
		animation.Stop();
	}


	public void OnIdleCameraEnter(float time){
		
		gameManager.FlashesSpeed = GameManager.StadiumFlashesSpeed.NORMAL;
		
		Debug.Log("OnIdleCameraEnter");
		// Calling this on Enter and on every Exec keeps the idle framing tracking the ball and the
		// basket.
		SetupIdleCamera();
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
	}

	public void OnIdleCameraExec(float time){
		SetupIdleCamera();
	}

	public void OnIdleCameraExit(float time){
		
	}


	public void OnWaitCameraEnter(float time){

		Debug.Log("OnWaitCameraEnter");
	}

	public void OnWaitCameraExec(float time){
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		// Drifts the camera back along shootDir at 0.07 units per unit of master delta time.
		transform.position = transform.position - shootDir * dt * 0.07f;
	}

	public void OnWaitCameraExit(float time){
		
	}

	public void OnFreezeCameraEnter(float time){
		Debug.Log("Freeze camera enter");
	}

	public void OnFreezeCameraExec(float time){
		
	}

	public void OnFreezeCameraExit(float time){
		
	}

	public void OnPrepareCameraEnter(float time){

		Debug.Log("ON PREPARE CAMERA" + players.transform.position);
		animation.Stop();

		// The offsets are in the players' local space, so the camera pose follows the players'
		// rotation.
		gameObject.transform.position = players.transform.TransformPoint(prepareSourceOffset);
		gameObject.transform.LookAt(players.transform.TransformPoint(prepareTargetOffset));

		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
	}	

	public void OnPrepareCameraExec(float time){
	
		gameObject.transform.LookAt(players.transform.TransformPoint(prepareTargetOffset));
	}

	public void OnPrepareCameraExit(float time){	
		Debug.Log("OnPrepareCameraExit");
	}

	public void OnFollowCameraEnter(float time){
		Debug.Log("OnFollowCameraEnter");

		gameManager.FlashesSpeed = GameManager.StadiumFlashesSpeed.SUPER;

	}

	public void OnFollowCameraExec(float time){
		// Reuses the prepare-shot interpolation, which continues between the poses stored by
		// OnPrepareShotEnter.
		OnPrepareShotExec(time);
	}

	public void OnFollowCameraExit(float time){
		gameManager.FlashesSpeed = GameManager.StadiumFlashesSpeed.LOW;

	}

	public void OnEndShotCameraEnter(float time){
		Debug.Log("OnEndCameraEnter");
		endCamFollowSpeed = 8.0f;

	}

	public void OnEndShotCameraExec(float time){
		float dt = TimeManager.Instance.MasterSource.DeltaTime;

		// The speed starts at 8 and drops by 2 per time unit, reaching 0 after 4 units. Over that
		// time the camera moves about 16 units forward along its view.
		endCamFollowSpeed = Mathf.Max(endCamFollowSpeed - dt * 2f, 0f);
		gameObject.transform.position = gameObject.transform.position + gameObject.transform.forward * dt * endCamFollowSpeed;

	}

	public void OnEndShotCameraExit(float time){

	}

	public void OnHappyCameraEnter(float time){
		// The half-time player setup is reused here before the players are framed.
		players.GetComponent<PlayersManager>().PrepareForHalfTimCam();
		gameObject.transform.position = players.transform.TransformPoint(happySourceOffset);
		gameObject.transform.LookAt(players.transform.TransformPoint(happyTargetOffset));
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;

		GameManager _gameManager = GameManager.Get();
		if(_gameManager.GameType == GameManager.GameTypes.TIME_ATTACK)
		{
			_gameManager.fader.StartFadeIn(1.0f, 1.0f);
		}
		
		camera.fieldOfView = 50f;
		_gameManager.gameHUD.bonus.SetActive (false);
	}

	public void OnHappyCameraExec(float time){
		// Once more than 2.75 time units have passed since entry, the block beneath runs once. The
		// stateEnterTime > 0 check stops it after OnReset has set -1.
		float tt = TimeManager.Instance.MasterSource.TotalTime;
		gameObject.transform.position = players.transform.TransformPoint(happySourceOffset);
		gameObject.transform.LookAt(players.transform.TransformPoint(happyTargetOffset));

		//Se siamo all'ultimo tiro fai il superShot
		if(tt - stateEnterTime > 2.75f && !actionTaken && stateEnterTime > 0f){
			actionTaken = true;

			// When the game type is Finished, the super shot starts if SuperShot is false and the
			// reward shows if it is true. Any other game-over type goes straight to the reward.
			if(gameManager.GameOverType == GameManager.GameOverTypes.Finished){
				if(gameManager.SuperShot) //se abbiamo finito lo sshot non mostrare quello spot
					gameManager.ShowReward();
				else 
					gameManager.StartSuperShot(true);

			} else gameManager.ShowReward();
		}
	}

	public void OnHappyCameraExit(float time){

	}

	public void OnHalfTimeCameraEnter(float time){
		gameManager.gameHUD.bonus.SetActive (false);
		players.GetComponent<PlayersManager>().PrepareForHalfTimCam();

		// The half-time position uses its own source offset but aims with happyTargetOffset.
		gameObject.transform.position = players.transform.TransformPoint(halfTimeSourceOffset);
		gameObject.transform.LookAt(players.transform.TransformPoint(happyTargetOffset));

		soundsManager.SendMessage("PlayCrowdCombo", 1);

		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
		
		camera.fieldOfView = 50f;
	}

	public void OnHalfTimeCameraExec(float time){
		
		float tt = TimeManager.Instance.MasterSource.TotalTime;

		gameObject.transform.position = players.transform.TransformPoint(halfTimeSourceOffset);
		gameObject.transform.LookAt(players.transform.TransformPoint(happyTargetOffset));

		// After 2.3 time units, sends NewShot(false) to the game manager once.
		if(tt - stateEnterTime > 2.3f && !actionTaken){
			actionTaken = true;
			gameManager.SendMessage("NewShot", false);
		}	
	}

	public void OnHalfTimeCameraExit(float time){

	}



    public void SetObstacleTarget(GameObject go)
    {
        obstacleTarget = go;
    }


    public void OnObstacleCameraEnter(float time)
    {
		players.GetComponent<PlayersManager>().PrepareForObstacleCam();
        // DontRequireReceiver lets an obstacle without a PrepareForObstacleCam handler pass
        // silently.
        obstacleTarget.SendMessage("PrepareForObstacleCam", SendMessageOptions.DontRequireReceiver);

        gameObject.transform.position = obstacleTarget.transform.TransformPoint(obstacleSourceOffset);
        gameObject.transform.LookAt(obstacleTarget.transform.TransformPoint(obstacleTargetOffset));

		soundsManager.SendMessage("PlayCrowdCombo", 1);

        stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;

		gameManager.NotifyObstacleCam();
    }

	public void OnObstacleCameraExec(float time){

		float tt = TimeManager.Instance.MasterSource.TotalTime;

		// t rises by 0.025 per time unit and is clamped to 1. For example, 10 units gives t =
		// 0.25.
		float t = Mathf.Clamp01( (time- stateEnterTime) * 0.025f );
		Vector3 srcPos = gameObject.transform.position;
		Quaternion srcRot = gameObject.transform.rotation;

        // The camera is briefly moved to the destination so LookAt can produce the destination
        // rotation. The lerp below replaces that pose within the same call.
        gameObject.transform.position = obstacleTarget.transform.TransformPoint(obstacleSourceOffsetTo);
		Vector3 destPos = gameObject.transform.position;
        gameObject.transform.LookAt(obstacleTarget.transform.TransformPoint(obstacleTargetOffsetTo));
		Quaternion destRot = gameObject.transform.rotation;

		
		// Each frame blends from the current pose, not the entry pose, so the camera closes a
		// fraction t of the remaining gap per frame.
		gameObject.transform.position = Vector3.Lerp(srcPos, destPos, t);
		gameObject.transform.rotation = Quaternion.Lerp(srcRot, destRot, t);

		// After 2.35 time units, sends NewShot(true) once.
		if(tt - stateEnterTime > 2.35f && !actionTaken)
		{
			actionTaken = true;
			gameManager.SendMessage("NewShot", true);
		}
	}

	public void OnObstacleCameraExit(float time){
		
	}

	public void IsRepeat(bool value){
		isRepeat = value;
	}


	/// <summary>
	/// The ball position comes from gameManager.PlayerPosition, not from the ball's transform.
	/// </summary>
	private void OnSetup (StageInfo kStageInfo){
		ballPos = gameManager.PlayerPosition;
		basketPos = GameObject.FindGameObjectWithTag ("Basket").transform.position;
	}

	public void OnPrepareShotEnter( float time ){
		Debug.Log("*********** CameraStates OnPrepareShotEnter isRepeat " + isRepeat);

		Vector3 dir = basketPos - ballPos;
		dir.y = 0f;
		float distance = dir.magnitude;

		// Maps horizontal distances from 2 to 11 onto 0 to 1. At distance 6.5 the value is 0.5,
		// giving orthoDistance 12.5, both factors 0.65, camPosY 3.925, a FOV of 40 and a target
		// height of 2.75.
		float distance01 = Mathf.Clamp((distance - 2f)/(11f - 2f), 0f, 1f);

		orthoDistance = 5.5f + (19.5f - 5.5f) * distance01;
		lookAtFactor = (0.7f - 0.1f * distance01);
		camPosFactor = (0.7f - 0.1f * distance01);
		camPosY = 2.85f + (5.0f - 2.85f) * distance01;

		// side is a horizontal axis perpendicular to the shot. It is flipped when the ball has
		// negative x.
		Vector3 side = Vector3.Cross(dir, Vector3.up);
		side.Normalize();

		if(ballPos.x < 0)
			side = -side;

		// Places the camera camPosFactor of the way along the shot line, pushed sideways by
		// orthoDistance, at the fixed height camPosY.
		Vector3 sourceTarget = ballPos + camPosFactor * dir.normalized * dir.magnitude + side * orthoDistance;
		sourceTarget.y = camPosY;

		Vector3 target = ballPos + dir * lookAtFactor;
		target.y = 2f + 1.5f * distance01;

		camera.fieldOfView = 50 - (20) * distance01;

		prepareSourceTo = sourceTarget;

		Vector3 lookDir = (target - sourceTarget).normalized;
		prepareRotTo = Quaternion.LookRotation(lookDir, Vector3.up);
		
		// On a first attempt the camera starts 2 units further out to the side and slides in. On a
		// repeat it starts at the final pose.
		prepareSource = (isRepeat) ? prepareSourceTo : prepareSourceTo + side * 2f;
		prepareRot = prepareRotTo;
		
		transform.position = prepareSource;
		transform.rotation = prepareRot;

		stateEnterTime = time;
		camInterpDone = false;
		gameManager.enableTime = gameManager.ShotCount > 0; //Se siamo nel primo tiro stoppa il tempo finchè non finisce l'interpolazione
	}
	
	public void OnPrepareShotExec(float time){

		// t reaches 1 after 0.8 time units, since 1 / 1.25 = 0.8.
		float t = Mathf.Clamp01(((time - stateEnterTime) * 1.25f));

		// camInterpDone makes the time re-enable happen once per entry.
		if(t >= 1f && !camInterpDone){
			camInterpDone = true;
			gameManager.enableTime = true;
		}

		// Unlike the obstacle camera, this lerps between poses fixed at entry.
		gameObject.transform.position = Vector3.Lerp(prepareSource, prepareSourceTo, t);
		gameObject.transform.rotation = Quaternion.Lerp(prepareRot, prepareRotTo, t);

	}

	public void OnPrepareShotExit( float time ){

		Debug.Log("*********** CameraStates OnPrepareShotExit");

	}

	/// <summary>
	/// Shared by the prepare-shot and super-shot states, and reset in both of their Enter methods.
	/// </summary>
	private bool camInterpDone;


	private string finalSuperShotAnimName;

	/// <summary>
	/// Starts the clip that OnFinalSuperShotIntroEnter chose and paused on its first frame.
	/// </summary>
	public void StartFinalSuperShotIntroCam(){
		animation[finalSuperShotAnimName].speed = 1;
		animation.Play( finalSuperShotAnimName );
	}

	private void OnFinalSuperShotIntroEnter(float time){

		BallTrajectory.DisableHelp();

		Debug.Log("OnFinalSuperShotEnter");

		// The integer Random.Range excludes its upper bound, so this picks "camera_shot1" or
		// "camera_shot2".
		finalSuperShotAnimName = "camera_shot" + Random.Range(1, 3);

		camera.fieldOfView = 60f;
		
		animation.Stop();
		
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		
		animation[finalSuperShotAnimName].speed = 0f;
		animation.Play( finalSuperShotAnimName );
		animation.Sample();

		gameManager.gameHUD.EnableFilmBars(true);

		gameManager.enableTime = false;
	}

	private void OnFinalSuperShotIntroExec(float time){
		
		if( TimeManager.Instance.MasterSource.IsPaused )
			return;
		
		// Calls PrepareSuperShot once the clip reaches its end. Nothing happens while the master
		// time source is paused.
		if(animation[finalSuperShotAnimName].normalizedTime >= 1.0f){

			gameManager.PrepareSuperShot();
	
		}
	}

	private void OnFinalSuperShotIntroExit(float time){
		
		camera.fieldOfView = 50f;
		
		animation.Stop();

		gameManager.enableTime = true;

		gameManager.gameHUD.DisableFilmBars(false);
	}

	private void OnSuperShotEnter(float time){
		
		Debug.Log("*********** CameraStates OnSuperShotEnter");
		
		// The super shot uses a fixed world pose, not one relative to the players.
		Vector3 sourceTarget = new Vector3 (-11, 5.5f, -1);
		Vector3 target = new Vector3 (0, 2.0f, 0.75f);

		camera.fieldOfView = 71f;
		
		prepareSourceTo = sourceTarget;
		
		Vector3 lookDir = (target - sourceTarget).normalized;
		prepareRotTo = Quaternion.LookRotation(lookDir, Vector3.up);
		
		// The camera starts 2 units toward -x and slides into place over 0.8 time units. Game time
		// stays disabled until the slide completes.
		prepareSource = prepareSourceTo - Vector3.right * 2f;
		prepareRot = prepareRotTo;
		
		transform.position = prepareSource;
		transform.rotation = prepareRot;
		
		stateEnterTime = time;
		camInterpDone = false;
		gameManager.enableTime = false;
	}

	private void OnSuperShotExec(float time){
		
		float t = Mathf.Clamp01(((time - stateEnterTime) * 1.25f));
		
		if(t >= 1f && !camInterpDone){
			camInterpDone = true;
			gameManager.enableTime = true;
		}
		
		gameObject.transform.position = Vector3.Lerp(prepareSource, prepareSourceTo, t);
		gameObject.transform.rotation = Quaternion.Lerp(prepareRot, prepareRotTo, t);
		
	}


	private void OnSuperShotExit( float time ){
		
		Debug.Log("*********** CameraStates OnSuperShotExit");
		
	}

	private void OnSuperShotLaunchRequestEnter(float time){
		gameManager.gameHUD.EnableFilmBars(false);
		// Sends BeginRallenty through the LevelRoot hierarchy. No receiver is required.
		LevelRoot.Instance.BroadcastMessage("BeginRallenty", new RallentyManager.RallentyData(0.35f, 1f), SendMessageOptions.DontRequireReceiver);
		
		gameObject.transform.position = players.transform.TransformPoint(superShotSourceOffset);
		gameObject.transform.LookAt(players.transform.TransformPoint(superShotTargetOffset));
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
	}

	private void OnSuperShotLaunchRequestExec(float time){
		
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		// Eases the FOV toward 55 by a fraction dt*2 each frame. For example, 71 with dt 0.1
		// becomes 67.8.
		camera.fieldOfView = camera.fieldOfView + (55 - camera.fieldOfView) * dt * 2f;
	}

	private void OnSuperShotLaunchRequestExit(float time){
		
		Debug.Log("*********** CameraStates OnSuperShotLaunchRequestExit");
	}


	private Vector3 followSuperShotPos;
	private Quaternion followSuperShotRot;
	private bool basketDone;


	private void OnFollowSuperShotEnter(float time){
		
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
		
		
		// The pose on entry is stored as the starting point for the blends in Exec.
		followSuperShotPos = transform.position;
		followSuperShotRot = transform.rotation;
		
		basketDone = false;
		
		GameAudioManager.Instance.PlaySound("rallenty");
	}

	private void OnFollowSuperShotExec(float time){

		// The follow point is offset from the ball, with z clamped to between -10 and 8 and y kept
		// at 1.5 or above.
		Vector3 destPos = ball.transform.position + new Vector3(-1, 2, -1);

		if(destPos.z > 8) destPos.z = 8;
		if(destPos.z < -10) destPos.z = -10;
		if(destPos.y < 1.5f) destPos.y = 1.5f;



		// t is squared elapsed time times 0.75, giving an ease-in. At 0.5 units it is about 0.14,
		// and it reaches 1 near 1.33 units.
		float t = (time - stateEnterTime) * 0.75f;
		t *= t;
		if(t > 1) t = 1;

		float fov = 50f;

		// After a basket the camera stops moving, turns toward the basket and eases the FOV toward
		// 70 instead of 50.
		if(basketDone){
			fov = 70f;
			transform.LookAt(basket.transform.position);
		}else{
			transform.position = destPos;		
			transform.position = Vector3.Lerp(followSuperShotPos, transform.position, t);
			transform.LookAt(ball.transform.position);
		}


		// Quaternion.Lerp clamps its factor, so with t*5 the rotation is fully caught up once t
		// reaches 0.2.
		transform.rotation= Quaternion.Lerp(followSuperShotRot, transform.rotation, t * 5);

		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		camera.fieldOfView = camera.fieldOfView + (fov - camera.fieldOfView) * dt * 0.4f;
	}

	private void OnFollowSuperShotExit(float time){
		
		Debug.Log("*********** CameraStates OnFollowSuperShotExit");
		
		LevelRoot.Instance.BroadcastMessage("StopRallenty", SendMessageOptions.DontRequireReceiver);
		camera.fieldOfView = 50f;
	}

	/// <summary>
	/// Ends slow motion on a ball collision, but only during the followSuperShot state.
	/// </summary>
	public void OnBallCollision(){
		if(camFsm.State == (int)CameraManager.CamStates.followSuperShot){
			LevelRoot.Instance.BroadcastMessage("StopRallenty", SendMessageOptions.DontRequireReceiver);
			
		}
	}
	/// <summary>
	/// Flags the basket only during followSuperShot. OnFollowSuperShotEnter clears the flag again.
	/// </summary>
	public void OnBasket(bool perfect){
		if(camFsm.State == (int)CameraManager.CamStates.followSuperShot){
			basketDone = true;			
		}
	}


}
