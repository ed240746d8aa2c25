/*
 * Sets the sprite material's _MainTex offset every physics step, growing it by scrollRate when
 * autoScroll is on.
 */
using UnityEngine;

public class SpriteScrollingUV : MonoBehaviour 
{
	public SpriteRenderer target;

	public bool autoScroll;
	public Vector2 scrollValue;
	public Vector2 scrollRate;
	private Material mat;

	void Awake()
	{
		// The material is cached once, so later swaps on target are ignored.
		mat = target.material;
	}

	void FixedUpdate()
	{
		if (autoScroll) 
		{
			scrollValue += scrollRate * Time.fixedDeltaTime;
		}

		//Change the texture offset of the Renderer's material
		mat.SetTextureOffset ("_MainTex", scrollValue);
	}
}
