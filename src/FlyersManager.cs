/*
 * Spawns short-lived UI labels for shot results and messages: each public Create method asks
 * AddFlyer for a prefab instance placed relative to the UI camera's height, then fills its
 * UITextField children with a given or localized string and, for big flyers, colours and
 * decorations. Awake caches the UI layer, the camera height and the localization manager, so it
 * must run before any Create call. Every instance is already scheduled for destruction when
 * AddFlyer returns, so callers configure it in the same frame.
 */
using UnityEngine;

// Handle the instantiation of floating labels with score and other messages
public class FlyersManager : Manager<FlyersManager>
{
    // Those prefabs attributes are assigned via inspector
    public GameObject FlyerPrefabBig;
    public GameObject FlyerPrefabSmall;
    public GameObject FlyerPrefabText;
	public GameObject FlyerPrefabLastShot;
	public static Color GoodShotColor = new Color(1.0f, 1.0f, 1.0f);
	public static Color PerfectShotColor = new Color(0.210f, 0.01f, 0.430f);
	public static Color GreatShotColor = new Color(1.0f, 0.8f, 0.0f);
	/// <summary>
	/// UI_LAYER and CAMERA_Y are static but filled in Awake, so they hold the values of the most
	/// recent instance to wake.
	/// </summary>
	private static int UI_LAYER;
	static float CAMERA_Y;
	static float TEXT_POSITION_Y = -1.5f;

	static float SMALL_POSITION_Y = 2.1f;
	static float BIG_POSITION_Y = 3.3f;
	private static float OBJECT_POSITION_Z = 4.0f;

	public enum FlyerType { GOOD_SHOT, GREAT_SHOT, PERFECT_SHOT, TEXT, SMALL, LAST_SHOT }
	
	// Use this for initialization
	void Awake()
	{
		UI_LAYER = LayerMask.NameToLayer("UI");
		CAMERA_Y = GameObject.Find("UICameraUnity").transform.position.y;
		m_pLocManager = Manager<GameManager>.Get().localizationsManager;
	}
	
    private LocalizationsManager m_pLocManager;

	// Add simple flyer with score
	private GameObject AddFlyer(FlyerType eType)
	{
		GameObject	flyer = null;
		// Default lifetime in seconds; TEXT raises it to 3 and LAST_SHOT to 3.5.
		float 		fFlyerLiveTime = 1.5f;

		// Instantiate the particular flyer
		if(eType == FlyerType.GOOD_SHOT)
		{
            // All three shot grades share the big prefab and spot; CreateBigFlyer tells them apart
            // by colour and text. Y is an offset from the camera: with the camera at y 10, big
            // flyers appear at 13.3, small at 12.1 and text at 8.5.
            flyer = Instantiate(FlyerPrefabBig, new Vector3(0.0f, CAMERA_Y + BIG_POSITION_Y, OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
        }
		else if(eType == FlyerType.GREAT_SHOT)
		{
            flyer = Instantiate(FlyerPrefabBig, new Vector3(0.0f, CAMERA_Y + BIG_POSITION_Y, OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
        }
        else if (eType == FlyerType.PERFECT_SHOT)
        {
            flyer = Instantiate(FlyerPrefabBig, new Vector3(0.0f, CAMERA_Y + BIG_POSITION_Y, OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
        }
		else if( eType == FlyerType.SMALL )
		{
            flyer = Instantiate(FlyerPrefabSmall, new Vector3(0.0f, CAMERA_Y + SMALL_POSITION_Y, OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
		}
		else if( eType == FlyerType.TEXT )
		{
			fFlyerLiveTime = 3.0f;
            flyer = Instantiate(FlyerPrefabText, new Vector3(-1.5f, CAMERA_Y + TEXT_POSITION_Y, OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
		}
		else if( eType == FlyerType.LAST_SHOT )
		{
			fFlyerLiveTime = 3.5f;
			flyer = Instantiate(FlyerPrefabLastShot, new Vector3(0.0f, CAMERA_Y + BIG_POSITION_Y, OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
		}
		
		// Every FlyerType has a branch above, so flyer is set here for any named value.
		flyer.layer = UI_LAYER;
		
		// Destroy the flyer after some time
		Destroy( flyer, fFlyerLiveTime );

		return flyer;
	}

	public void CreateLastShotFlyer(bool lastShot)
	{
		GameObject flyerLabel = AddFlyer(FlyerType.LAST_SHOT);
		
		// Create the label foreach state
		string flyerString = m_pLocManager.GetString(lastShot ? "{flyer_last_shot}" : "{flyer_bonus_shot}");
		
		// Assigning to field
		UITextField textField = flyerLabel.GetComponentInChildren<UITextField>();
		textField.text = flyerString;
	}
	
	public void CreateBigFlyer(string strScoreText, FlyerType eType)
	{
		GameObject flyerLabel = AddFlyer(eType);

		// FindChild looks only at direct children by name, so the prefab must have animation with
		// textField and textFieldNumber under it.
		Transform animObject = flyerLabel.transform.FindChild("animation").transform;

		// Create the label foreach state
		UITextField textFieldLabel = animObject.FindChild("textField").GetComponent<UITextField>();
		UITextField textFieldNumber = animObject.FindChild("textFieldNumber").GetComponent<UITextField>();
        textFieldNumber.text = strScoreText;
		string flyerString = string.Empty;
		// GOOD_SHOT matches neither branch, so its label stays empty and its colours and
		// decorations stay as the prefab has them.
		if(eType == FlyerType.GREAT_SHOT)
		{
            textFieldLabel.color = GreatShotColor;
            textFieldNumber.color = GreatShotColor;

            animObject.FindChild("svolaz_good").gameObject.SetActive(true);
			animObject.FindChild("svolaz_perfect").gameObject.SetActive(false);
            
			flyerString = m_pLocManager.GetString("{flyer_great}");			
		}
        else if (eType == FlyerType.PERFECT_SHOT)
        {
            animObject.FindChild("svolaz_good").gameObject.SetActive(false);
            animObject.FindChild("svolaz_perfect").gameObject.SetActive(true);

            textFieldLabel.color = PerfectShotColor;
            textFieldNumber.color = PerfectShotColor;
            flyerString = m_pLocManager.GetString("{flyer_perfect}");            
        }

        textFieldLabel.text = flyerString;

        // Apply the text parameters
        textFieldLabel.ApplyParameters();
        textFieldNumber.ApplyParameters();
	}
    
	public void CreateSmallFlyer( string strText )
	{
		GameObject flyerLabel = AddFlyer( FlyerType.SMALL );

		// Create the label foreach state
		UITextField textField = flyerLabel.GetComponentInChildren<UITextField>();
		textField.color = GreatShotColor;
		textField.text = strText;
		
		// Stacks small flyers downward by half a label height per flyer found beyond the first: y
		// - half*(count-1). Example: scale y 1 and three tagged flyers move the new one down by
		// 1.0; one found leaves it in place.
		GameObject[] smallFlyers = GameObject.FindGameObjectsWithTag("Flyer_SMALL");
		float halfFlyerHeight = flyerLabel.transform.localScale.y/2;
		if( smallFlyers.Length > 0 )
		{
			flyerLabel.transform.position = new Vector3( flyerLabel.transform.position.x, flyerLabel.transform.position.y - halfFlyerHeight * smallFlyers.Length + halfFlyerHeight, flyerLabel.transform.position.z );
		}
	}

	public void CreateTextFlyer( string strText )
	{
		GameObject flyerText = AddFlyer(FlyerType.TEXT);
		Transform animObj = flyerText.transform.FindChild("animation").transform;
		// The stroke field gets the same text as the main field.
		animObj.FindChild("textField").GetComponent<UITextField>().text = strText;
		animObj.FindChild("textFieldStroke").GetComponent<UITextField>().text = strText;
	}
}
