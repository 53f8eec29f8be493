/*
 * Positions the player root for each phase of play. On setup it moves to the game manager's player
 * position facing the basket. It goes to the origin for the slideshow, below the origin on
 * FreezeAll and to a fixed spot for the final super shot intro. OnSetup also hands the computed
 * ball start position to InputManager, which arms aiming.
 */
using UnityEngine;

public class PlayersManager : MonoBehaviour
{
	private GameObject basket = null;
	private InputManager inputManager = null;
	public GameObject playerGo;
	
	void OnSetup(StageInfo kStageInfo)
	{
		Debug.Log ("PlayerManager OnSetup " + Manager<GameManager>.Get().PlayerPosition);

		playerGo.SetActive(true);
		
		transform.position = Manager<GameManager>.Get().PlayerPosition;
		
		// The basket target is flattened to y 0 so the look target lies at ground level.
		gameObject.transform.LookAt( new Vector3(basket.transform.position.x, 0f,basket.transform.position.z) );
		
		// Setting BallStartPos also enables aiming and the trajectory display in InputManager.
		inputManager.BallStartPos = playerGo.GetComponent<PlayerAnimation>().ComputeBallStartPos();
		
		playerGo.GetComponent<PlayerAnimation>().SetState(PlayerAnimation.State.IDLE_WITH_BALL);
	}
	
	void OnStartSlideShow() 
	{
		transform.position = new Vector3(0, 0, 0);
	}
	
	public void PrepareForHalfTimCam()
	{
		// A player at positive x looks toward -x and one at zero or negative x looks toward +x.
		if( transform.position.x > 0 )
			transform.LookAt( transform.position - (Vector3.right * 10), Vector3.up );
		else
			transform.LookAt( transform.position + (Vector3.right * 10), Vector3.up );
	}
	
	public void PrepareForObstacleCam()
	{
		playerGo.SetActive(false);
	}
	

	void FirstBallReady()
	{
	}
	
	void OnReset()
	{
	}
	
	void OnShoot()
	{
	}
	
	void HideFakeBall()
	{
	}
	
	void ShowFakeBall()
	{
	}
	
	void OnShootDirChanged(Vector3 newShootDir)
	{
		gameObject.transform.rotation = Quaternion.LookRotation(newShootDir);
	}
	
	void FreezeAll()
	{
		Debug.Log ("********************* freeze players");

		transform.position = new Vector3 (0, -10, 0);
	}
	
	public void FinalSuperShotIntro()
	{
		transform.position = new Vector3(0f, 0f, -8f);
		
		gameObject.transform.LookAt( new Vector3(basket.transform.position.x, 0f,basket.transform.position.z) );
	}
	
	// Use this for initialization
	void Awake () 
	{
		basket = GameObject.FindGameObjectWithTag("Basket");
		// InputManager is found on the object tagged LevelsManager.
		inputManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<InputManager>();
	}
}
