using UnityEngine;

public class CFX_AutoRotate : MonoBehaviour
{
	public Vector3 rotation;    // The number of rotation around x, y and z axis
	public Space space = Space.Self;

	// Update is called once per frame, keep rotating around based on input.
	void Update()
	{
		// Scaled by frame time, so rotation holds degrees per second around each axis.
		transform.Rotate(rotation * Time.deltaTime, space);
	}
}
