using UnityEngine;
using System.Collections;

public class ServeGauge : MonoBehaviour
{
	public static ServeGauge instance;

	public Animator animator;
	private bool isSpawnAnimation = false;

	[Header("Mesh")]
	public GameObject meshNode;

	[Header("PFX")]
	public GameObject spawnPFX;
	public GameObject despawnPFX;

	public float offsetFromPlayerX = 4f;
	public float offsetFromPlayerY = 2f;
	public float scale = 0.5f;
	public float despawnDelay = 1f;

	private GameObject triggerObject;

	private float currentValue = 0f;

	void Awake()
	{
		instance = this;

		transform.position = Vector3.one * 1000000;

		// Cause the animator to Awake and create its stuff, Particle Systems fail otherwise
		PlaySpawnPFX();
		StartCoroutine(PlayDespawnPFX());
	}

	void OnDestroy()
	{
		instance = null;
	}

	void Update()
	{
		UpdatePosition();
	}

	public static void Show(GameObject triggerObject)
	{
		// cancel a despawn still pending from the last hide
		instance.StopAllCoroutines();
		instance.gameObject.SetActive(true);
		instance.meshNode.SetActive(true);
		instance.triggerObject = triggerObject;
		instance.UpdatePosition();

		instance.PlaySpawnPFX();
		instance.animator.Play("Spawn", 0, 0f);
		instance.animator.speed = 1f;
		instance.isSpawnAnimation = true;
		instance.currentValue = -1f;
	}

	public static void SetGaugeLevel(float value, bool isCountingUp)
	{
		if(instance.isSpawnAnimation)
		{
			if(instance.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				return;
			}
		}

		float charge = TennisCourt.instance.ball.ConvertChargePercentToEffectsLevel(value);

		// The Player form sets particle effects, and even the ball to Effect 2 in normal situations, 
		// so the gauge needs to be shown as increased as well
		instance.animator.Play("Charge_Up", 0, Mathf.Clamp01(charge * 0.25f));
		instance.animator.speed = 0f;
		instance.isSpawnAnimation = false;

		instance.UpdateAudio(value, isCountingUp);
	}

	public static void Hide(bool showPFX = true)
	{
		instance.triggerObject = null;
		instance.animator.speed = 0f;
		if (showPFX)
		{
			instance.StartCoroutine(instance.PlayDespawnPFX());
		}
		else
		{
			instance.meshNode.SetActive(false);
		}
	}

	private void UpdatePosition()
	{
		if (triggerObject == null)
		{
			return;
		}

		// Stay relative to the trigger object, and scale
		Vector3 triggerPosition = triggerObject.transform.position;
		triggerPosition.x += offsetFromPlayerX * (triggerPosition.x < 1f ? 1f : -1f);
		triggerPosition.y += offsetFromPlayerY;
		transform.position = triggerPosition;
		transform.localScale = Vector3.one * scale;
	}

	private void PlaySpawnPFX()
	{
		var ps = spawnPFX.GetComponent<ParticleSystem>();
		ps.Stop();
		ps.Clear();
		ps.Play();
	}

	private IEnumerator PlayDespawnPFX()
	{
		yield return new WaitForSeconds(despawnDelay);
		despawnPFX.SetActive(true);
		despawnPFX.GetComponent<Animator>().Play("Break_01", 0, 0f);
		meshNode.SetActive(false);
	}

	public static bool IsSpawning()
	{
		return instance.isSpawnAnimation;
	}

	//called whenever setgaugelevel is called, so the audio is updated
	private void UpdateAudio(float value, bool isCountingUp)
    {
		//back serve charge
		if (isCountingUp)
		{
			if (currentValue < 0.25f && value >= 0.25f)
			{
				AudioUtil.Play("ServeBar_1");
			}
			else if (currentValue < 0.5f && value >= 0.5f)
			{
				AudioUtil.Play("ServeBar_2");
			}
			else if (currentValue < 0.75f && value >= 0.75f)
			{
				AudioUtil.Play("ServeBar_3");
			}
			else if (currentValue < 1.0f && value >= 1.0f)
			{
				AudioUtil.Play("ServeBar_4");
			}
		}
		//front serve charge
		else
		{
			if (currentValue >= 0.25f && value < 0.25f)
			{
				AudioUtil.Play("ServeBar_1");
			}
			else if (currentValue >= 0.5f && value < 0.5f)
			{
				AudioUtil.Play("ServeBar_2");
			}
			else if (currentValue >= 0.75f && value < 0.75f)
			{
				AudioUtil.Play("ServeBar_3");
			}
		}

		currentValue = value;
	}
}
