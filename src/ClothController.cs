/*
 * Shows and hides the cloth child attached near the object tagged Basket. The cloth is turned off
 * on pause and back on when play resumes, and DisableCloth and EnableCloth do the same on request.
 */
using DALTETEC.Math;

using UnityEngine;

public class ClothController : MonoBehaviour {
	private GameObject attachedGo;
	private GameObject clothGo;
	private InteractiveCloth interactiveCloth;

	private Vector3 offset;

    public Collider attachedCollider;

	/// <summary>
	/// Needs the cloth to be child 0 of this object. offset holds the cloth's position in the
	/// basket's local space.
	/// </summary>
	private void Awake(){
		attachedGo = GameObject.FindGameObjectWithTag("Basket");

		clothGo = transform.GetChild(0).gameObject;
		interactiveCloth = clothGo.GetComponent<InteractiveCloth>();

		offset = attachedGo.transform.InverseTransformPoint(clothGo.transform.position);
	}

	public void DisableCloth(){
		clothGo.SetActive(false);
	}	


	public void EnableCloth(){
		clothGo.SetActive(true);
	}

	private void OnPause(){
		clothGo.SetActive(false);
	}

	private void OnResume(){
		clothGo.SetActive(true);
	}

	public void ResetCloth(){
	}
}
