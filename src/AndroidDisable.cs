/*
 * Switches its own GameObject off in Awake, as soon as it loads.
 */
using UnityEngine;

public class AndroidDisable : MonoBehaviour 
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
