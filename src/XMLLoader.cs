/*
 * Parses a stage description XML into StageInfo lists per game mode. LoadStageXML visits each
 * GameType element under Stages and routes it by its id attribute to FillList. FillList turns each
 * child element into a StageInfo whose fields are arrays of candidate values. ParseFloatRange
 * builds these for inclusive ranges in steps of 1, and ParseOptionalFloat for explicit lists.
 * StageInfo.GetValue then picks one candidate at random when a value is needed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class StageInfo
{
	public float[]				PositionDistance;
	public float[]				PositionAngle;
	
	public GameManager.BonusTypes[]	BonusType;
	public float[]				BonusTimeout;
	
	public float[]				ObstacleJumpingFrequency;
	public float[]				ObstacleHeightFrequency;
	public float[]				ObstacleFirstFrequency;
	public float[]				ObstacleSitguyFrequency;
	
	/// <summary>
	/// Picks a uniformly random element, because Random.Range with ints excludes the upper bound;
	/// an empty array makes index 0 out of range and throws.
	/// </summary>
	public static T				GetValue<T>(ref T[] aValues)
	{
		return aValues[ UnityEngine.Random.Range( 0, aValues.Length)];
	}
}

public class XMLLoader
{
	/// <summary>
	/// The result always has all five mode keys, each holding a list that may be empty. A GameType
	/// with an unknown id is skipped, and two with the same id append to the same list in document
	/// order. A GameType with no id attribute makes GetNamedItem return null and throws.
	/// </summary>
	public static Dictionary<uint, List<StageInfo>> LoadStageXML( LevelsManager pLevelManager, string strXml)
	{
		// The result dictionary that contains all the infos !
		Dictionary<uint, List<StageInfo>> stages = new Dictionary<uint, List<StageInfo>>();
		
		// Create the lists
		List<StageInfo> easyList = new List<StageInfo>();
		List<StageInfo> proList = new List<StageInfo>();
		List<StageInfo> hellList = new List<StageInfo>();
		List<StageInfo> timeAttackList = new List<StageInfo>();
		List<StageInfo> trueHellList = new List<StageInfo>();
		
		
		XmlDocument doc = new XmlDocument();
		// With no resolver, external DTDs and entities are not fetched during LoadXml.
		doc.XmlResolver = null;
		doc.LoadXml(strXml);
        foreach (XmlNode node in doc.DocumentElement.SelectNodes("/Stages/GameType"))
		{
			string strGameType = node.Attributes.GetNamedItem("id").Value;
			if( strGameType == "EASY" )
				FillList(GameManager.GameTypes.EASY, ref easyList, node.ChildNodes, pLevelManager);
			else if( strGameType == "PRO" )
				FillList(GameManager.GameTypes.PRO, ref proList, node.ChildNodes, pLevelManager);
			else if( strGameType == "HELL" )
				FillList(GameManager.GameTypes.HELL, ref hellList, node.ChildNodes, pLevelManager);
			else if( strGameType == "TIME ATTACK" )
				FillList(GameManager.GameTypes.TIME_ATTACK, ref timeAttackList, node.ChildNodes, pLevelManager);
			else if( strGameType == "TRUE HELL" )
				FillList(GameManager.GameTypes.TRUE_HELL, ref trueHellList, node.ChildNodes, pLevelManager);
		}
		
		// Add all lists to the Stages variable
		stages.Add((uint)GameManager.GameTypes.EASY, easyList);
		stages.Add((uint)GameManager.GameTypes.PRO, proList);
		stages.Add((uint)GameManager.GameTypes.HELL, hellList);
		stages.Add((uint)GameManager.GameTypes.TIME_ATTACK, timeAttackList);
		stages.Add((uint)GameManager.GameTypes.TRUE_HELL, trueHellList);
		
		return stages;
	}
	
	
	
	/// <summary>
	/// Every child node must have each element named below but the optional ObstacleFirstFrequency;
	/// a missing one makes SelectSingleNode return null and throws.
	/// </summary>
	private static void FillList( GameManager.GameTypes eType, ref List<StageInfo> kList, XmlNodeList kInnerNodes, LevelsManager pLevelManager)
	{
		foreach (XmlNode node in kInnerNodes)
		{
			StageInfo newStageInfo = new StageInfo();
			
			// Fill the different values for this newStageInfo
			newStageInfo.PositionDistance = ParseFloatRange( node.SelectSingleNode("PositionDistance").InnerText );
            newStageInfo.PositionAngle = ParseFloatRange(node.SelectSingleNode("PositionAngle").InnerText);
            newStageInfo.BonusTimeout = ParseFloatRange(node.SelectSingleNode("BonusTimeout").InnerText);
            newStageInfo.ObstacleJumpingFrequency = ParseOptionalFloat(node.SelectSingleNode("ObstacleJumpingFrequency").InnerText);
            newStageInfo.ObstacleHeightFrequency = ParseOptionalFloat(node.SelectSingleNode("ObstacleHeightFrequency").InnerText);
            newStageInfo.ObstacleSitguyFrequency = ParseOptionalFloat(node.SelectSingleNode("ObstacleSitguyFrequency").InnerText);
            XmlNode firstFrequency = node.SelectSingleNode("ObstacleFirstFrequency");
            // Left null when the element is absent, so readers of ObstacleFirstFrequency must
            // handle null.
            if (firstFrequency != null) newStageInfo.ObstacleFirstFrequency = ParseOptionalFloat(firstFrequency.InnerText);
            
            string stringBonusType = node.SelectSingleNode("BonusType").InnerText.Trim();
            string bonusCodes = string.Empty;
			
			// Each name found adds its enum code followed by ';', except NONE, and the trailing
			// ';' is cut. The string then goes through ParseFloatRange, so one code gives one
			// entry and two codes give every integer from the first to the second. Names are
			// matched with Contains anywhere in the text.
			if( stringBonusType.Contains("NONE") )				bonusCodes += string.Empty + (int)GameManager.BonusTypes.NONE;
			if( stringBonusType.Contains("TIME") )				bonusCodes += string.Empty + (int)GameManager.BonusTypes.TIME + ";";
			if( stringBonusType.Contains("HELP_TRAIL") )		bonusCodes += string.Empty + (int)GameManager.BonusTypes.HELP_TRAIL + ";";
			if( stringBonusType.Contains("CURRENCY") )			bonusCodes += string.Empty + (int)GameManager.BonusTypes.CURRENCY + ";";
			
			if (bonusCodes.EndsWith(";")) bonusCodes = bonusCodes.Substring(0, bonusCodes.Length-1);
			
			// An empty string is only logged here; ParseFloatRange then throws on float.Parse of
			// empty text.
			if (bonusCodes == string.Empty) Debug.LogError("XmlLoader::FillList --- Invalid BonusType ! ");
			
			float[] fTypes = ParseFloatRange( bonusCodes );
            
            int    cycleend = fTypes.Length;
			newStageInfo.BonusType = new GameManager.BonusTypes[ cycleend ];
			for (int i = 0; i < cycleend; ++i) 
				newStageInfo.BonusType[i] = (GameManager.BonusTypes)(int)fTypes[i];
			
			kList.Add(newStageInfo);
		}
	}
	
	
	
	/// <summary>
	/// A single value gives a one-element array. Otherwise the first two values are bounds, and
	/// every step of 1 from the first is listed, with the step count truncated to int. Example:
	/// "3;6" gives 6-3=3 steps, so {3,4,5,6}; "1.5;3" gives (int)1.5=1 step, so {1.5,2.5}. Values
	/// after the second are ignored.
	/// </summary>
	private static float[] ParseFloatRange( string strInfo)
	{
        string[] stringValues = strInfo.Split(';');
        
        if (stringValues.Length == 1)
        {
            float[] singleValue = new float[1];
            singleValue[0] = float.Parse(stringValues[0]);
            return singleValue;
        }
        
        int    iCountRange = (int)(float.Parse(stringValues[1]) - float.Parse(stringValues[0]));
		float[] fValues = new float[iCountRange+1];

        for (int i = 0; i <= iCountRange; ++i)
        {
            fValues[i] = float.Parse(stringValues[0]) + i;
        }
        
        return fValues;
	}
	
	/// <summary>
	/// Parses every ';'-separated value as given, with no range expansion, so "0.2;0.5" gives
	/// {0.2,0.5}.
	/// </summary>
	private static float[] ParseOptionalFloat( string strInfo)
	{		
		string[] stringValues = strInfo.Split(';');
		
		int cycleend	= stringValues.Length;
		float[] fValues = new float[cycleend];
		
		for( int i = 0; i < cycleend; ++ i )
			fValues[i] = float.Parse( stringValues[i] );

		return fValues;
	}

}
