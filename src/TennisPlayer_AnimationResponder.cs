/*
 * Sends animation events from this object to the TennisPlayer or TennisPlayerAI on basePlayer.
 */
using UnityEngine;

public class TennisPlayer_AnimationResponder : MonoBehaviour {
    public TennisPlayer_Base basePlayer;
    private TennisPlayer player;
    private TennisPlayerAI opponent;

    public void Start() {
        player = basePlayer.GetComponent<TennisPlayer>();
        opponent = basePlayer.GetComponent<TennisPlayerAI>();
    }

    public void UnlockBallAnim(float value) {
		// The float argument is ignored. Each check is skipped when that component is absent.
		if(player) { player.OnServeAnimationEvent(); }
		if(opponent) { opponent.OnAnimationEvent("serve"); }
    }

    public void Sparkle() {
    }
}
