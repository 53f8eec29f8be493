/*
 * When no TimeManager instance exists yet, it clones managersSrc under the Root object with the
 * name Managers. On the first Update after that it broadcasts Freeze to the level once.
 */
using UnityEngine;

public class ManagersAdder : MonoBehaviour
{
	protected bool secondFrame;
	protected bool sendLevelStartedMsg;
	
	protected bool firstFrame = true;
	protected GameObject managerAddedGo;

	public GameObject managersSrc = null;

	// Use this for initialization
	void Awake () 
	{
		// TimeManager.Instance serves as the sign that managers already exist, so a second copy is
		// not made.
		if (null == TimeManager.Instance) 
		{
			GameObject go = Instantiate (managersSrc) as GameObject; 
			go.name = "Managers";
			go.transform.parent = GameObject.Find ("Root").transform;
			sendLevelStartedMsg = true;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (sendLevelStartedMsg) {
			if (firstFrame) {
				firstFrame = false;
				secondFrame = true;

				LevelRoot.Instance.BroadcastMessage ("Freeze");
			}

			if (secondFrame) {
				secondFrame = false;
			}
		}
	}
}
