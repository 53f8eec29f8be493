/*
 * Swaps the main texture on a head's SkinnedMeshRenderer among a default, happy and sad variant
 * picked per player index, and chooses an expression when game events arrive. SetCurrentFace must
 * run before the other setters, because it stores the head and texture set they read and resets
 * the state to DEFAULT. The faceState field lets each setter skip reassigning a texture already
 * shown. The event handlers read the GameManager fetched in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class FaceGfxConfiguration : MonoBehaviour
{
#region INPUT_VARIABLES
	public List<FaceTextures> faces;
	
	public bool isPlayer = false;
	
#endregion
	
	
#region PRIVATE_VARIABLES

	private GameManager gameManager;
	
	private FaceTextures currentFace;
	private FaceState faceState = FaceState.DEFAULT;
	
	private GameObject head;

#endregion
	
#region PUBLIC_METHODS

	public void SetCurrentFace(int playerId, GameObject kHead)
	{
		// playerId indexes faces directly, so an index past the list's end throws.
		currentFace = faces[playerId];
		
		head = kHead;
		// Reading material rather than sharedMaterial gives this renderer its own material
		// instance, so other heads are unaffected.
		head.GetComponent<SkinnedMeshRenderer>().material.mainTexture = currentFace.defaultTexture;
		faceState = FaceState.DEFAULT;
	}
	
	public void SetHappyFace()
	{
		// Skips the texture write when this expression is already shown.
		if (!(faceState == FaceState.HAPPY))
		{		
			head.GetComponent<SkinnedMeshRenderer>().material.mainTexture = currentFace.happyTexture;
			faceState = FaceState.HAPPY;
		}
	}

	public void SetSadFace()
	{
		if (!(faceState == FaceState.SAD))
		{		
			head.GetComponent<SkinnedMeshRenderer>().material.mainTexture = currentFace.sadTexture;
			faceState = FaceState.SAD;
		}

	}
	
	public void SetDefaultFace()
	{
		if (!(faceState == FaceState.DEFAULT))
		{		
			head.GetComponent<SkinnedMeshRenderer>().material.mainTexture = currentFace.defaultTexture;
			faceState = FaceState.DEFAULT;
		}
	}

#endregion
	
#region CALLBACKS

	private void OnHalfTimeCutScene()
	{
		if (!isPlayer) return;
		
		switch(gameManager.GameType)
		{
			case GameManager.GameTypes.EASY:
			case GameManager.GameTypes.PRO:
			case GameManager.GameTypes.HELL:
				// Strictly greater: with GameplayTimeAtStart 60, a GameplayTime of 31 gives happy
				// and 30 gives sad.
				if (gameManager.GameplayTime > gameManager.GameplayTimeAtStart * 0.5f)
				{
					SetHappyFace();
				}
				else
				{
					SetSadFace();
				}
			break;
			// TIME_ATTACK and TRUE_HELL leave the face unchanged here.
			case GameManager.GameTypes.TIME_ATTACK:
				
			break;
			case GameManager.GameTypes.TRUE_HELL:
			
			break;
		}
	}
	
	private void OnFinished()
	{	
		SetHappyFace();

	}
	
	private void OnTimeout()
	{
		// && binds tighter than ||, so this means (TIME_ATTACK and session above 1) or (TRUE_HELL
		// and session above 1); any other case shows sad.
		if (gameManager.GameType == GameManager.GameTypes.TIME_ATTACK && gameManager.GetSession() > 1 ||
		    gameManager.GameType == GameManager.GameTypes.TRUE_HELL && gameManager.GetSession() > 1)
		{
			SetHappyFace();
		}
		else
		{
			SetSadFace();
		}

	}
	
	private void OnNoBalls()
	{
		SetSadFace();
	}
	
	private void OnSetup(StageInfo kStageInfo)
	{
		// Unlike the finish, timeout and no-balls handlers, setup resets only the player's face.
		if (!isPlayer) return;
		
		SetDefaultFace();
	}
#endregion
	
	
#region UNITY_METHODS

	// Use this for initialization
	private void Start ()
	{
		gameManager = Manager<GameManager>.Get();
	}

#endregion
	

	
#region INPUT_CLASSES

	[System.Serializable]
	public class FaceTextures
	{
		public Texture defaultTexture;
		public Texture happyTexture;
		public Texture sadTexture;
	}

#endregion
	
#region INPUT_ENUMS

	public enum FaceState
	{
		DEFAULT,
		HAPPY,
		SAD,
	}

#endregion
}
