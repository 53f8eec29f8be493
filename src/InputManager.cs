/*
 * Turns the mouse position into an aim point for a shot. In the Aiming state while unpaused, each
 * frame raycasts from the camera onto the aim plane and stores the hit as the launch point. It
 * sets BallTrajectory.IsValidInput from that hit, and a left click with valid input broadcasts
 * OnLaunchRequest. OnSetup places the plane at the player and turns it toward the basket, and
 * InputCorrection rotates it about the vertical axis. Aiming waits until BallStartPos is set;
 * OnNewShot clears that flag again.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	/// <summary>
	/// Minimum height above the ball's start position that a hit must have to count as a valid
	/// shot.
	/// </summary>
	const float MIN_DISTANCE = 0.05f;
	public GameObject debugGo;
	
	private GameManager gameManager;
	
	private Camera gameCamera;	
	private CameraManager cameraManager;
	private Ball ball;
	
	private GameObject basketTarget;
	
	private GameObject aimPlane;
	
	private LayerMask layerMask;				
	
	private Vector3 ballStartPos;
	private bool inputPosReady = false;
	private bool ballStartPosReady = false;
	private Vector3 launchInputPos = new Vector3( 0,0,0 );
	
	private Quaternion aimPlaneRotation;
	
	
	public Vector3 BallStartPos
	{
		get
		{
			return ballStartPos;
		}
		
		// Setting the start position arms aiming in Update and turns on the trajectory display.
		set
		{
			ballStartPos = value;
			ballStartPosReady = true;
			
			// activate trajectory
			ball.GetComponent<BallTrajectory>().SetEnabled(true);
		}
	}
	
	public Vector3 LaunchInputPos
	{
		get
		{
			return launchInputPos;
		}
	}
	
	public bool InputPosReady
	{
		get
		{
			return inputPosReady;
		}
	}
	
	// Applies the angle to the normal vector of the aimPlane to alter player's aim precision
	public void InputCorrection(float angle)
	{
		Quaternion rotInput = Quaternion.AngleAxis(angle, Vector3.up);
		// The rotation is applied to the orientation saved in OnSetup, not the current one, so
		// calls don't accumulate: 5 then 5 leaves the plane turned 5 degrees, not 10.
		aimPlane.transform.rotation = rotInput * aimPlaneRotation;
	}
	
	private void OnSetup(StageInfo kStageInfo)
	{
		Vector3 playerPosition = gameManager.PlayerPosition;
		
		Vector3 basketDirection = (basketTarget.transform.position - playerPosition);
		// Zeroing y keeps the look direction horizontal, so the plane only turns about the
		// vertical axis.
		basketDirection.y = 0f;
		
		aimPlane.transform.position = playerPosition;
		
		// the right vector (left or right hand side)
		Vector3 upVect = Vector3.right;
		
		if( playerPosition.x > 0f )
			upVect *= -1;
		
		// Scaling by 10 only moves the look target further out; the direction stays the same.
		aimPlane.transform.LookAt(aimPlane.transform.position + (basketDirection * 10), upVect );
		aimPlaneRotation = aimPlane.transform.rotation;
			
		// The previous aim point no longer counts until Update gets a new raycast hit.
		inputPosReady = false;
	}
	
	public void OnNewShot()
	{
		ballStartPosReady = false;
	}
	
	void OnLevelStarted()
	{
		aimPlane = GameObject.FindGameObjectWithTag("AimPlane");
		basketTarget = GameObject.FindGameObjectWithTag("Basket");		
	}
	
	// Use this for initialization
	void Start ()
	{
		gameManager = GameObject.FindGameObjectWithTag("Managers").GetComponentInChildren<GameManager> ();
		
		cameraManager = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<CameraManager>();
		gameCamera = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Camera>();
		
		ball = GameObject.FindGameObjectWithTag("Ball").GetComponent<Ball>();
		
		// prepare for raycast hit
		layerMask = 1 << LayerMask.NameToLayer("aimPlane");
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (gameManager.GameState == GameManager.GameStates.Aiming && !TimeManager.Instance.MasterSource.IsPaused) 
		{
			if (ballStartPosReady) {
				
				Ray ray = gameCamera.ScreenPointToRay( Input.mousePosition );
			
				bool shotIsValid = false;	
		
				// raycast for intersection
				RaycastHit rchit;
				if( Physics.Raycast( ray, out rchit, 100, layerMask) )
				{
					debugGo.transform.position = rchit.point;
				
					// With the ball starting at y 1.0, the hit must be above 1.05.
					shotIsValid = rchit.point.y > ballStartPos.y + MIN_DISTANCE;
					
					// The hit must also lie in front of the ball along the plane's forward axis
					// (positive dot product).
					BallTrajectory.IsValidInput = ( shotIsValid && Vector3.Dot(aimPlane.transform.forward, (rchit.point - ballStartPos)) > 0 );
					
					// Both branches store the hit and mark it ready; they differ only in hiding
					// the cursor while the height test passes.
					if( shotIsValid )
					{
						launchInputPos = rchit.point;
						inputPosReady = true;	
				
						Screen.showCursor = false;		
					}
					else
					{			
						launchInputPos = rchit.point;
						inputPosReady = true;
				
						Screen.showCursor = true;						
					}				
				}
			
				// Clicks do nothing while the pause popup is anywhere in the stack.
				if(!Manager<UIManager2>.Get().IsPopupInStack("PopupPause")){
				
					if (Input.GetMouseButtonDown(0))
					{
						if (BallTrajectory.IsValidInput)
						{
							LevelRoot.Instance.BroadcastMessage("OnLaunchRequest");
						}
					}
				}
			}
		}
		else
		{
			// Outside aiming, or while the master time source is paused, the cursor stays visible.
			Screen.showCursor = true;
		}
	}
}
