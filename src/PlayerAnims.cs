/*
 * Wraps an Animator and turns game events into trigger, float and state changes. Serve throw and
 * fall jump straight into their states instead of using triggers. A flag pairs each InReturnCircle
 * trigger with one OutOfReturnCircle trigger.
 */
using UnityEngine;

public class PlayerAnims {
	private bool isInReturnCircle;

	public PlayerAnims(Animator animator) {
		this.animator = animator;
	}

	public Animator animator { get; private set; }

	public void SetRacketPosition(float racketPosition) {
		animator.SetFloat("MoveDirection", racketPosition);
	}

	public void PlayHit(bool serve, bool volley) {
		animator.SetTrigger("HitBall");
	}

	public void PlayServeBegin() {
		animator.SetTrigger("ServeInitiate");
	}

	public void PlayServeThrow() {
		// NOTE: The ball might be served from the left side, hitting from the right and vice versa
		animator.SetFloat("ServeDirection", TennisCourt.instance.serveFromLeft ? 1.0f : 0.0f);
		// Restarts the state on layer 0 at normalized time 0, even if it is already playing.
		animator.Play("RightHandedServeThrow_STATE", 0, 0.0f);
	}

	public void PlayServeFall() {
		animator.Play("RightHandedServeThrow_DOWN_STATE", 0, 0.0f);
	}

	public void PlayServeHit() {
		animator.SetTrigger("ServeHitBall");
	}

	public void SetReturnCircle(Vector3 position, Vector3 circleCentre) {
		// Repeated calls while inside the circle are ignored, so the trigger and direction are set
		// only once per entry.
		if(isInReturnCircle) {
			return;
		}

		// At or left of centre gives 1, otherwise 0. For example, x -1 with centre 0 gives 1.
		float hitDir = position.x <= circleCentre.x ? 1.0f : 0.0f;

		animator.SetFloat("HitDirection", hitDir);
		animator.SetTrigger("InReturnCircle");
		isInReturnCircle = true;
	}

	public void ClearReturnCircle() {
		if(isInReturnCircle) {
			animator.SetTrigger("OutOfReturnCircle");
			isInReturnCircle = false;
		}
	}

	public void OnWinPoint() {
		animator.SetTrigger("WinPoint");
	}

	public void OnLosePoint() {
		animator.SetTrigger("LosePoint");
	}

	public void OnWinMatch() {
		animator.SetTrigger("WinGame");
	}

	public void OnLoseMatch() {
		animator.SetTrigger("LoseGame");
	}
}
