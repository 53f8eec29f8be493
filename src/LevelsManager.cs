/*
 * Keeps a list of stage definitions for each game type and tracks which stage is current.
 * InitializeLevels parses these from the game manager's stage XML text. LoadStage selects a stage
 * by a 1-based index. When a level starts, ballTexture is applied to both the player and the ball.
 * Start broadcasts FreezeAll to the level root, and Update broadcasts Freeze once if
 * sendLevelStartedMsg is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelsManager : MonoBehaviour
{
	protected bool sendLevelStartedMsg;
	public Texture ballTexture;
	
	private Dictionary<uint, List<StageInfo>> m_kStages;
	private StageInfo m_pCurrentStageInfo;
	
	protected bool firstFrame = true;
	protected bool secondFrame = false;
	
	public LevelsManager()
	{
	}
    
	public void LoadStage(GameManager.GameTypes eGameType, int iStageIndex)
	{ 
		List<StageInfo> levelList; 
		
		// InitializeLevels must have run; for an unknown game type levelList stays null and the
		// next line throws.
		m_kStages.TryGetValue( (uint)eGameType, out levelList);
		
		// Indexes start at 1: iStageIndex 1 selects the first entry in the list.
		m_pCurrentStageInfo = levelList[iStageIndex-1]; 
	} 
	
	public StageInfo GetStageInfo() 
	{
		return m_pCurrentStageInfo; 
	} 
	
	public int GetMaxLevel(GameManager.GameTypes eGameType)
	{
		List<StageInfo> levelList; 
		
		m_kStages.TryGetValue( (uint)eGameType, out levelList);
		
		// The count is also the highest index LoadStage accepts for this game type.
		return levelList.Count; 
	} 
	
	void OnLevelStarted() 
	{
		GameObject playersGo = GameObject.FindGameObjectWithTag("Players");
		PlayersManager pm = playersGo.GetComponent<PlayersManager>();
		pm.playerGo.GetComponent<PlayerGfxConfiguration>().SetBallTexture(ballTexture);
	
		GameObject ball = GameObject.FindGameObjectWithTag("Ball");
		MeshRenderer ballRenderer = ball.GetComponent<MeshRenderer>();
		ballRenderer.material.mainTexture = ballTexture;
	}
	
	public void InitializeLevels()
	{ 
		GameObject go = GameObject.FindGameObjectWithTag("GameManagers");
		GameManager gameManager = go.GetComponent<GameManager>(); 
		
		m_kStages = XMLLoader.LoadStageXML(this, gameManager.StageInfoXMLText);
	}
	
	void Awake()
	{	
	}
	
	// Use this for initialization
	void Start () 
	{
		LevelRoot.Instance.BroadcastMessage("FreezeAll");	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (sendLevelStartedMsg) 
		{
			// Clearing firstFrame makes the Freeze broadcast happen only on the first qualifying
			// frame.
			if ( firstFrame ) 
			{
				firstFrame = false;
				secondFrame = true;
				
				LevelRoot.Instance.BroadcastMessage("Freeze");			
			}
		}
	}
}
