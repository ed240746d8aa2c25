/*
 * Shows an announcement panel for a match event (win, lose, out, second serve or ace) by
 * activating its GameObject and starting the matching animation on the shared animator.
 */
using UnityEngine;

//this script runs when a panel announcement triggers (placed in ball move)
public class PanelAnnouncements : MonoBehaviour
{
	public GameObject panelWin;
	public GameObject panelLose;
	public GameObject panelOut;
	public GameObject panelSecondServe;
	public GameObject panelAce;

	public Animator panelAnnounceController;

	//win lose declared by ball move
	public void PanelWin()
	{
		panelWin.SetActive(true);

		// Trigger names must match the animator's parameters exactly, case included; the
		// second-serve trigger ends in "Trigger".
		panelAnnounceController.SetTrigger("Panel_Win_Announce_TRIGGER");
	}

	public void PanelLose()
	{
		panelLose.SetActive(true);

		panelAnnounceController.SetTrigger("Panel_Lose_Announce_TRIGGER");
	}

	public void PanelOut()
	{
		panelOut.SetActive(true);

		panelAnnounceController.SetTrigger("Panel_Out_Announce_TRIGGER");
	}

	public void PanelSecondServe()
	{
		panelSecondServe.SetActive(true);
		panelAnnounceController.SetTrigger("Panel_SecondServe_Announce_Trigger");
	}

	public void PanelAce()
	{
		panelAce.SetActive(true);
		// Ace plays its state directly from time 0 on layer 0 instead of using a trigger, so it
		// restarts even if it is already playing.
		panelAnnounceController.Play("Panel_Ace_Announce", 0, 0);
	}
}
