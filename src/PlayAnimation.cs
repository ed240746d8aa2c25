using UnityEngine;

/// <summary>
/// Marks an object whose animation is played from the scene
/// </summary>
public class PlayAnimation : MonoBehaviour
{
}
