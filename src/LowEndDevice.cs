/*
 * On awake, switches the screen to a resolution that EdUtils derives from androidTargetDpi, and
 * logs the DPI and screen size before and after the change.
 */
using UnityEngine;

public class LowEndDevice : MonoBehaviour
{
	public IosDeviceGroup[] iosDeviceGroups;

	public float androidTargetDpi = 240;

	public int androidQualityLevel = 1;

	public GameObject[] objectsToDisable;

	public static bool isLowTier = false;

	void Awake()
	{
		Debug.Log("Initial DPI: " + Screen.dpi + ", Width: " + Screen.currentResolution.width + ", Height: " + Screen.currentResolution.height + ", Physical Screen Size: " + EdUtils.PhysicalScreenSize);

		float physicalScreenSize = EdUtils.PhysicalScreenSize;

		Vector2 newRes = EdUtils.DpiToResolution(androidTargetDpi);

		// The resolution is fullscreen at a 60 Hz refresh rate, and the components are cast to
		// int, so any fractional pixels are dropped.
		Screen.SetResolution((int)newRes.x, (int)newRes.y, true, 60);

		Debug.Log("Set DPI: " + EdUtils.DpiFromResolution(newRes, physicalScreenSize) + ", Width: " + newRes.x + ", Height: " + newRes.y);
	}
}
