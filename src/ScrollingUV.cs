/*
 * Moves texture offsets on a private copy of the target's material every physics step, either held
 * at scrollValue or advanced by scrollRate.
 */
using UnityEngine;

public class ScrollingUV : MonoBehaviour 
{
	public Renderer target;
	public string[] targetProperties;

	public bool autoScroll;
	public Vector2 scrollValue;
	public Vector2 scrollRate;
	private Material mat;

	void Awake()
	{
		// With no property names set, only _MainTex scrolls.
		if(targetProperties.Length == 0)
		{
			targetProperties = new string[1];
            targetProperties[0] = "_MainTex";
		}

		mat = Instantiate(target.sharedMaterial);
		target.material = mat;
	}

	void OnDestroy()
	{
		Destroy(mat);
	}

	void FixedUpdate()
	{
		if (autoScroll) 
		{
			// Example: a rate of (0.5, 0) with 0.02-second steps adds 0.01 to x each step.
			scrollValue += scrollRate * Time.fixedDeltaTime;
		}

		//Change the texture offset of the Renderer's material
		for(int i = 0; i < targetProperties.Length; i++)
		{
			mat.SetTextureOffset (targetProperties[i], scrollValue);
		}
	}
}
