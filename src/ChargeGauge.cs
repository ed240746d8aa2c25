using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChargeGauge : MonoBehaviour {
    public static ChargeGauge instance;

    public Animator animator;

	private bool isSpawnAnimation;
	private bool isDespawnAnimation;
	private bool isFullyCharged;

    [Header("Mesh")]
    public GameObject meshNode;

    [Header("PFX")]
    public GameObject spawnPFX;
    public GameObject despawnPFX;
	public List<GameObject> hitPFXPrefabs;
	private List<GameObject> hitPFX = new List<GameObject>();

	private GameObject triggerObject;
	public float offsetFromPlayerX = 4.0f;
	public float offsetFromPlayerY = 2.0f;
	public float scale = 0.5f;

	private bool isGaugeVisible;
	private bool isGaugeLeftOfPlayer;

	private float effectsLevel;
	private float currentValue;

	public float despawnDelay = 1.0f;

	private void Awake() {
		instance = this;

		foreach(GameObject prefab in hitPFXPrefabs) {
			GameObject instance = Instantiate(prefab);
			instance.transform.SetParent(transform, false);
			instance.SetActive(false);

			hitPFX.Add(instance);
		}

		transform.position = Vector3.one * 1000000.0f;

		PlayPFX();
		StartCoroutine(PlayDespawnPFX());
	}

	private void OnDestroy() {
		instance = null;
	}

	private void Update() {
        UpdatePosition();
	}

    public static void Show(GameObject triggerObject, float chargeLevel) {
		// if we are already visible
		if(instance.isGaugeVisible) {
			// check to see if we are currently animating in
			if(instance.isSpawnAnimation) {
				// and if we are, get out of here, we are already performing
				// the corrent animation
				if(instance.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) { return; }
			}

			// check to see if we are currently animating out
			if(instance.isDespawnAnimation) {
				// and if we are, get out of here, we are already perforiming
				// the corrent animation
				return;
			}
			if(chargeLevel >= 1) {
				// if we are didn't already perform the fully charged animation
				if(!instance.isFullyCharged) {
					// perform the fully charged animation
					instance.animator.Play("FullCharge_Hold", 0, 0.0f);
					instance.isFullyCharged = true;
					instance.isSpawnAnimation = false;
					instance.effectsLevel = 3;
				}
			} else {
				instance.effectsLevel = TennisCourt.instance.ball.ConvertChargePercentToEffectsLevel(chargeLevel);
				instance.animator.Play("Charge_01", 0, Mathf.Clamp01(instance.effectsLevel * 0.25f));
				instance.animator.speed = 0;
				instance.isFullyCharged = false;
				instance.isSpawnAnimation = false;
			}

			instance.UpdateAudio(chargeLevel);
		// otherwise we need to show the gauge
		} else {
			// make it visible to begin with, and cancel a despawn still pending from the last hide
			instance.StopAllCoroutines();
			instance.gameObject.SetActive(true);
			instance.meshNode.SetActive(true);

			instance.triggerObject = triggerObject;
			Vector3 pos = triggerObject.transform.position;
			instance.isGaugeLeftOfPlayer = pos.x < 0;
			instance.UpdatePosition();

			instance.PlayPFX();

			// and perform the spawn animation temporarily to grow it
			instance.animator.Play("Spawn", 0, 0.0f);
			// because the spawn animation is not the same as the gauge filling all
			// the way up, we use a speed interpretator later on to get the correct result
			instance.animator.speed = 1;

			instance.isSpawnAnimation = true;
			instance.isGaugeVisible = true;
			instance.isDespawnAnimation = false;

			instance.currentValue = -1;
		}
	}

	public static void Hide(bool showPFX = true) {
		// if we are already not visible, then there is really
		// no point in doing anything else
		if(!instance.isGaugeVisible) { return; }
		instance.triggerObject = null;
		instance.isGaugeVisible = false;
		instance.isDespawnAnimation = true;
		// freeze the gauge, so there is no animation playback
		instance.animator.speed = 0;

		if(showPFX) {
			// play the despawn particle effect
			// this will hide the gauge after delay
			instance.StartCoroutine(instance.PlayDespawnPFX());
		} else {
			// just disapear in an unglamorous fashion!
			instance.meshNode.SetActive(false);
		}
	}

	// called every update frame
	private void UpdatePosition() {
		if(triggerObject == null) {
			return;
		}

		// calculate a new position
		Vector3 pos = triggerObject.transform.position;
		// that is on the oppisite side of the player
		pos.x += offsetFromPlayerX * (isGaugeLeftOfPlayer ? 1 : -1);
		// and raised up above the player
		pos.y += offsetFromPlayerY;
		// and update the transform with the new position
		transform.position = pos;

		// scale the gauge up/down
		transform.localScale = Vector3.one * scale;
	}

	private void PlayPFX() {
	}

	IEnumerator PlayDespawnPFX() {
		// this allows the gauge to play the animation hold longer
		// so the player can see actually how far they charged, as the
		// animation runs at a faster pace then the charge gauge data
		yield return new WaitForSeconds(despawnDelay);

		despawnPFX.SetActive(true);
		despawnPFX.GetComponent<Animator>().Play("Break_01", 0, 0);
		meshNode.SetActive(false);

		int index = Mathf.Clamp((int) Mathf.Floor(effectsLevel), 0, hitPFX.Count-1);

		hitPFX[index].SetActive(true);
		ParticleSystem ps = hitPFX[index].GetComponent<ParticleSystem>();
		ps.Clear();
		ps.Play();
	}

	private void UpdateAudio(float value) {
		if(currentValue < 0.25f && value >= 0.25f) {
			AudioUtil.Play("PowMeter_1");
		} else if(currentValue < 0.50f && value >= 0.50f) {
			AudioUtil.Play("PowMeter_2");
		} else if(currentValue < 0.75f && value >= 0.75f) {
			AudioUtil.Play("PowMeter_3");
		} else if(currentValue < 1.0f && value >= 1.0f) {
			AudioUtil.Play("PowMeter_4");
		}
		currentValue = value;
	}
}
