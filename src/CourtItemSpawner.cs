/*
 * Spawns CourtItem prefabs onto the court when the player hits the ball, choosing one by a
 * weighted roll over items and recording each spawn in spawnedItems. The static methods act on the
 * instance registered in Awake, so a spawner must exist. Power-ups (non-coin items) are rationed.
 * None spawns while nextPowerupDelay is positive; OnItemCollected restarts that delay and Update
 * ticks it down. None spawns while another listed power-up is still Alive. Clear fades every
 * listed item at once and resets the delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class CourtItemSpawner : MonoBehaviour
{
    public static CourtItemSpawner instance;

    [System.Serializable]
    public class SpawnData
    {
        public GameObject prefab;
        /// <summary>
        /// Chances are summed in list order, so a total below 1 leaves a chance that nothing
        /// spawns.
        /// </summary>
        public float chanceToSpawn;
    }

    public List<SpawnData> items;

    [HideInInspector]
    public List<CourtItem> spawnedItems = new List<CourtItem>();

    [HideInInspector]
    public bool canSpawnItems = true;

    public float minSpawnDistanceFromPlayer = 2.0f;
    public float minTimeBetweenPowerUps = 5.0f;

    /// <summary>
    /// Keeps falling below zero between collections. Any value of zero or less allows a power-up.
    /// </summary>
    private float nextPowerupDelay;

    public void Awake()
    {
        instance = this;
    }

    public void Update()
    {
        nextPowerupDelay -= TennisCourt.deltaTime;
    }

    public void OnDestroy()
    {
        instance = null;
    }

    public static void Clear()
    {
        foreach(var item in instance.spawnedItems)
        {
            // Immediate timeout skips the spawn effect, so each item is destroyed on its next
            // Update.
            item.TimeOut(true);
        }

        instance.spawnedItems.Clear();
        instance.nextPowerupDelay = 0.0f;
    }

    public static void OnBallHit(bool hitByPlayer)
    {
        if(!instance.canSpawnItems)
        {
            return;
        }

        if (TennisCourt.instance.player.hyperModeActive)
        {
            return;
        }

        if (hitByPlayer)
        {
            SpawnData toSpawn = null;

            // Cumulative roll. With chances 0.3 and 0.2, a roll of 0.4 fails the first (0.4 >
            // 0.3), then passes the second (0.4 <= 0.5). Any roll above 0.5 spawns nothing.
            float random = UnityEngine.Random.value;
            float current = 0.0f;

            foreach (var i in instance.items)
            {
                if (random <= (current + i.chanceToSpawn))
                {
                    toSpawn = i;
                    break;
                }
                else
                {
                    current += i.chanceToSpawn;
                }
            }

            if (toSpawn != null)
            {
                // Coins bypass both power-up checks.
                if (!toSpawn.prefab.GetComponent<CourtItem>().IsCoin())
                {
                    if (instance.nextPowerupDelay > 0)
                    {
                        return;
                    }

                    // Entries leave the list only through OnItemCollected or Clear, so timed-out
                    // items may still be listed. The Alive check ignores them.
                    foreach (var item in instance.spawnedItems)
                    {
                        if (!item.IsCoin() && item.state == CourtItem.State.Alive)
                        {
                            return;
                        }
                    }
                }

                TennisCourt tennis = TennisCourt.instance;
                TennisPlayer player = tennis.player;

                Vector3 playerLoc = player.transform.position;
                Vector3 location = playerLoc;

                // Up to five draws. If none is far enough from the player, the last drawn location
                // is used anyway.
                for (int i = 5; i > 0; --i)
                {
                    location = tennis.GetSinglesLocation(true, UnityEngine.Random.value, UnityEngine.Random.Range(0.25f, 1.0f));

                    if (Vector3.Magnitude(location - playerLoc) >= instance.minSpawnDistanceFromPlayer)
                    {
                        break;
                    }
                }
                
                var spawnedItem = GameObject.Instantiate(toSpawn.prefab).GetComponent<CourtItem>();
                // Parenting with worldPositionStays false is harmless because Initialise then sets
                // the world position.
                spawnedItem.transform.SetParent(instance.transform, false);
                spawnedItem.Initialise(location);

                AudioController.Play("Pickup_Spawn");

                instance.spawnedItems.Add(spawnedItem);
            }
        }
    }

    public static void OnItemCollected (CourtItem item)
    {
        instance.spawnedItems.Remove(item);
        // Any collection, including a coin, restarts the power-up delay.
        instance.nextPowerupDelay = instance.minTimeBetweenPowerUps;
    }
}
