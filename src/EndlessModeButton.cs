using UnityEngine;

public class EndlessModeButton : MonoBehaviour
{
	public StageInfo_Endless stageInfoScreen;
	
	public void OnPlayPressed()
	{
	    int stage = GameData_EndlessMode.CurrentEndlessStage();

		// If we have no advancements to our endless mode, reset.
		if (stage < 0)
			GameData_EndlessMode.instance.Reset();


		stageInfoScreen.Initialise(false);
	}
}
