/*
 * Opens the game's store listing page through a market URL.
 */
using UnityEngine;

public class RateUs : MonoBehaviour
{
	public void OpenAppStore()
	{
		Application.OpenURL("market://details?id=com.example.tennisbits");
	}
}
