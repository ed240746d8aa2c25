/*
 * An attachable component whose Start and Update hooks contain no statements.
 */
using UnityEngine;

public class WatchVideo : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {



    }

    // Update is called once per frame
    void Update()
    {

    }
}
