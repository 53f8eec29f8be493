/*
 * Start-page helper whose only non-empty handler, OnStartPageStarted, re-enables the button
 * colliders of the StartPage component on UIManager2's active page.
 */
using UnityEngine;

public class StartPageController : MonoBehaviour
{	
	public GameObject fakeBall;
	public ParticleSystem puffEffect;
	public GameObject logoAnim;
	public GameObject player1;
	public GameObject player2;	

	protected Animation camAnim;
	protected Animation uiAnim;

	protected bool uiAnimating;
	protected bool animating;
	
	protected StartPage uiStartPage;
	
	protected bool puffEffectDone;
	
	void Awake ()
	{	
	}
	
	void OnStartPageStarted(bool firstTime)
	{
		// The active page must carry a StartPage component at this point; otherwise GetComponent
		// returns null and the call throws.
		Manager<UIManager2>.Get().ActivePage.gameObject.GetComponent<StartPage>().EnableButtonsColliders();
    }
	
	public void OnStartPageEnded()
	{
	}
	
	
	void Update ()
	{      
	}
	
	void OnStartPageKick()
	{
	}
	
}
