/*
 * Passes the title-out signal on to ActionCamera's OnTitleOut.
 */
using UnityEngine;

public class MainMenu_CameraResponder : MonoBehaviour
{
	public void Title_Out()
	{
		ActionCamera.instance.OnTitleOut();
	}
}
