/*
 * Each frame turns the object to face the same way as m_Camera, sharing its up direction.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{		
	public Camera m_Camera;

	void Update()
	{
		transform.LookAt( transform.position + m_Camera.transform.rotation * Vector3.forward, m_Camera.transform.rotation * Vector3.up );
	}
}
