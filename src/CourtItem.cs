/*
 * A collectible court pickup that lives for aliveDuration, is collected when the player comes
 * within collectionRadius, and then fades out before destroying its own GameObject. Initialise
 * places it and starts the Alive timer. Update advances stateTimer by TennisCourt.deltaTime and
 * moves Alive to FadeOut in one of three ways: timeout, the player's hyper mode, or collection.
 * Collection grants coins or a player multiplier and tells CourtItemSpawner. The spawner also
 * calls TimeOut to clear items in bulk.
 */
using UnityEngine;

public class CourtItem : MonoBehaviour
{
    public enum State
    {
        Alive,
        FadeOut
    }

    public enum Type
    {
        CoinSmall,
        CoinLarge,
        ChargeSpeedMultiplier,
        MovementSpeedMultiplier
    }

    public Type type;
    public State state;

    /// <summary>
    /// Counts up from 0 each time a state is entered. It is compared with aliveDuration while Alive
    /// and with fadeOutDuration while fading.
    /// </summary>
    private float stateTimer;

    public GameObject pfxCollectionPrefab;
    public GameObject pfxSpawnPrefab;

    /// <summary>
    /// The distance is measured in full 3D, while the gizmo only draws the XZ circle.
    /// </summary>
    public float collectionRadius = 2.0f;
    public float aliveDuration = 2.0f;
    public float fadeOutDuration = 0.5f;

    public void Initialise(UnityEngine.Vector3 position)
    {
        transform.position = position;
        CreatePFX(pfxSpawnPrefab);

        state = State.Alive;
        stateTimer = 0.0f;
    }

    /// <summary>
    /// With immediate false, the spawn effect replays and the full fade runs. With immediate true,
    /// the effect is skipped and the timer is preset to fadeOutDuration, so the next Update
    /// destroys the object. Both paths play the clear sound. Neither removes the item from
    /// CourtItemSpawner.spawnedItems.
    /// </summary>
    public void TimeOut(bool immediate)
    {
        if (!immediate)
        {
            CreatePFX(pfxSpawnPrefab);
        }

        state = State.FadeOut;
        stateTimer = immediate ? fadeOutDuration : 0;

        AudioController.Play("Pickup_Clear");
    }

    private void Update()
    {
        stateTimer += TennisCourt.deltaTime;

        if (state == State.Alive)
        {
            TennisPlayer player = TennisCourt.instance.player;

            // Hyper mode clears an alive item before the distance check, so nothing can be picked
            // up while it is active.
            if(player.hyperModeActive)
            {
                TimeOut(false);
                return;
            }

            // Timeout is tested before distance, so on a frame where both hold, the item expires
            // instead of being collected.
            if (stateTimer >= aliveDuration)
            {
                TimeOut(false);
            }
            else if(UnityEngine.Vector3.Magnitude(player.transform.position - transform.position) <= collectionRadius)
            {
                // Collect!
                switch(type)
                {
                    case Type.CoinSmall:
                        GameData.AdjustCoinCount(10);
                        AudioController.Play("Pickup_Coin");
                        CoinCollectionDisplayText.Show(gameObject, 10);
                        break;
                    case Type.CoinLarge:
                        GameData.AdjustCoinCount(20);
                        AudioController.Play("Pickup_Coin_Large");
                        CoinCollectionDisplayText.Show(gameObject, 20);
                        break;
                    case Type.ChargeSpeedMultiplier:
                        player.OnCollectChargeSpeedMultiplier();
                        break;
                    case Type.MovementSpeedMultiplier:
                        player.OnCollectMovementSpeedMultiplier();
                        break;
                }

                // Entering FadeOut right after the reward keeps the item from being collected
                // again on the next frame.
                CourtItemSpawner.OnItemCollected(this);
                state = State.FadeOut;
                stateTimer = 0.0f;
                AudioController.Play("Pickup_Clear");

                // Spawn PFX.
                CreatePFX(pfxCollectionPrefab);
            }
        }
        else
        {
            // For example, with fadeOutDuration 0.5 the object is destroyed on the first frame at
            // least 0.5 seconds after fading began.
            if(stateTimer >= fadeOutDuration)
            {
                Destroy(gameObject);
            }
        }
    }

    private void OnDrawGizmos()
    {
        // Colours are indexed by the Type value: yellow CoinSmall, white CoinLarge, green
        // ChargeSpeedMultiplier, red MovementSpeedMultiplier. A new Type needs a colour here.
        Color[] cols = new Color[] { Color.yellow, Color.white, Color.green, Color.red };

        Gizmos.color = cols[(int)type];
        Gizmos.DrawWireCube(transform.position, UnityEngine.Vector3.one * 0.25f);

        DebugDrawUtil.DrawCircleXZ(transform.position, collectionRadius, Gizmos.color);
    }

    private void CreatePFX(GameObject prefab)
    {
        // A missing prefab simply means no effect.
        if (prefab != null)
        {
            var pfx = Instantiate<GameObject>(prefab, transform.position, transform.rotation);
            pfx.AddComponent<ParticleSystemWrapper>();
        }
    }

    public bool IsCoin()
    {
        // The spawner uses this to separate coins from the power-ups it rations.
        return type == Type.CoinLarge || type == Type.CoinSmall;
    }
}
