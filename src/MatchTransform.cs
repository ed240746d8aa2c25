/*
 * Each frame, copies the chosen world position axes, Euler rotation axes and local scale from a
 * target transform onto this object, keeping the object's own value on any axis that is not
 * ticked.
 */
using UnityEngine;

public class MatchTransform : MonoBehaviour
{
	public Transform targetTransform;

	public bool matchPosition;
	
	public bool posX;
	public bool posY;
	public bool posZ;

	public bool matchRotation;

	public bool rotX;
	public bool rotY;
	public bool rotZ;

	public bool matchScale;

	private Transform t;

	void Start ()
	{
		t = transform;
	}
	
	void Update ()
	{
		if(!targetTransform)
		{
			// With no target assigned, the object looks it up every frame by the exact scene name
			// "Ship" until one is found.
			targetTransform = GameObject.Find("Ship").transform;
		}

		if(matchPosition)
		{
			t.position = new Vector3
			(
				posX ? targetTransform.position.x : t.position.x,
				posY ? targetTransform.position.y : t.position.y,
				posZ ? targetTransform.position.z : t.position.z
			);
		}

		if(matchRotation)
		{
			// Rotation is rebuilt from Euler angles axis by axis, so a partial match mixes the two
			// objects' angles rather than blending their orientations.
			t.rotation = Quaternion.Euler(new Vector3
			(
				rotX ? targetTransform.eulerAngles.x : t.eulerAngles.x,
				rotY ? targetTransform.eulerAngles.y : t.eulerAngles.y,
				rotZ ? targetTransform.eulerAngles.z : t.eulerAngles.z
			));
		}

		if(matchScale)
		{
			t.localScale = targetTransform.localScale;
		}
	}
}
