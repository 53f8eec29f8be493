/*
 * Animates the alpha of the sprite on fadeGo between 0 and 1 using Time.realtimeSinceStartup,
 * which Time.timeScale does not affect. StartFadeOut and StartFadeIn each record a start value, a
 * target and an end time. Update then interpolates between them every frame and writes the result
 * into the SpriteRenderer colour. The duration is scaled by how far the fade still has to go, so a
 * half-finished fade takes proportionally less time. Start registers the fader with the game
 * manager, sizes the sprite and hides it.
 */
using UnityEngine;

public class Fader : MonoBehaviour
{
	private float fadeStartValue;
	private float fadeEndValue;
	private float fadeValue;
	/// <summary>
	/// -1 marks "no fade running"; Update only animates while fadeEndTime is positive.
	/// </summary>
	private float fadeEndTime = -1;
	private float fadeStartTime = -1;

	public GameObject fadeGo = null;

	public void ResetFade ()
	{
		fadeEndTime = -1;
		fadeStartTime = -1;
		
		fadeValue = 0;
		
		fadeEndTime = -1;
		
		fadeGo.SetActive(false);
	}
	
	public void StartFadeOut (float duration, float startingValue)
	{
		if (null == fadeGo) 
		{
			return;
		}

		fadeGo.SetActive (true);
		
		// A negative startingValue keeps the current alpha, so a new fade continues from wherever
		// the previous one stopped.
		if (startingValue >= 0) 
		{
			fadeValue = startingValue;
		}
		
		fadeStartTime = Time.realtimeSinceStartup;
		fadeStartValue = fadeValue;
		fadeEndValue = 1.0f;
		// duration covers a full 0-to-1 fade: starting at 0.25 with duration 2 puts the end 1.5 s
		// ahead.
		fadeEndTime = fadeStartTime + duration * ( fadeEndValue - fadeStartValue );
	}
	
	public void StartFadeIn (float duration, float startingValue)
	{
		if (null == fadeGo) 
		{
			return;
		}

		fadeGo.SetActive (true);

		if (startingValue >= 0) {
			fadeValue = startingValue;
		}

		fadeStartTime = Time.realtimeSinceStartup;
		fadeStartValue = fadeValue;
		fadeEndValue = 0.0f;
		// Starting at 1 with duration 2 ends 2 s later; starting at 0 makes the end equal to the
		// start, which Update handles as an instant jump.
		fadeEndTime = fadeStartTime + duration * ( fadeStartValue - fadeEndValue );
	}

	
	void Start ()
	{
		Manager<GameManager>.Get().fader = this;
				
		// The scale follows a quarter of the screen's pixel size: 1024x768 gives 256x192.
		float width = Screen.width / 4.0f;
		float height = Screen.height / 4.0f;

		fadeGo.transform.localScale = new Vector3(width, height, 1);

		ResetFade();
	}

	void Update ()
	{
		if (!fadeGo.activeSelf) 
		{
			return;
		}

		if (fadeEndTime > 0) 
		{
			// A zero-length fade skips interpolation and snaps straight to the target in the else
			// branch.
			if( fadeEndTime > fadeStartTime )
			{			
				float newRealtimeSinceStartup = Time.realtimeSinceStartup;
				// From 0.25 to 1, halfway through the span gives a ratio of 0.5 and an alpha of
				// 0.625.
				float fadeRatio = Mathf.Clamp01( (newRealtimeSinceStartup - fadeStartTime) / (fadeEndTime - fadeStartTime) );			
				float invFadeRatio = 1 - fadeRatio;
				fadeValue = (fadeStartValue * invFadeRatio) + (fadeEndValue * fadeRatio);
				
				if( newRealtimeSinceStartup > fadeEndTime )
				{
					fadeValue = fadeEndValue;
					fadeEndTime = -1;
					
					// Only a fade that ended at 0 hides the object; a finished fade-out stays
					// active and fully opaque.
					if( fadeValue <= 0)
						fadeGo.SetActive(false);
				}
			}
			else
			{
				fadeValue = fadeEndValue;
				fadeEndTime = -1;
			}				
			
			fadeGo.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, fadeValue);
		}
	}
}
