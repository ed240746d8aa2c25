using UnityEngine;

/// <summary>
/// Visuals, sounds and path modifiers of the ball for one charge level
/// </summary>
[System.Serializable]
public class BallEffects
{
    public float chargePercentRequired;                 // Minimum charge for these effects
    public bool isPowerShot;

    public GameObject mesh;                             // Ball mesh shown at this level
    public GameObject trails;                           // Ball trails shown at this level

    public GameObject onHitPFX;
    public GameObject onBouncePFX;
    public GameObject onBouncePFXOut;
    [HideInInspector] public GameObject onHitPFXInstance;
    [HideInInspector] public GameObject onBouncePFXInstance;
    [HideInInspector] public GameObject onBouncePFXOutInstance;

    public string onHitSFX;
    public string onHitSFX_Extra;
    public string onBounceSFX;
    public string onBounceSFXOut;

    public BallPathModifiers pathModifiersServe;
    public BallPathModifiers pathModifiersBaseline;
    public BallPathModifiers pathModifiersDropshot;
    public BallPathModifiers pathModifiersLob;
    public BallPathModifiers pathModifiersVolley;
}
