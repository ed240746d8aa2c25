/*
 * Drives two arrow indicators. Update copies the public show flags onto each arrow's active state
 * every frame. The press methods send an animator trigger only when an arrow's pressed state
 * changes. Start registers the first instance as the shared static one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Arrows : MonoBehaviour
{
    public static Arrows instance;

    // associated classes
    public Animator leftArrow;
    public Animator rightArrow;
    [HideInInspector] public bool showLeftArrow;
    [HideInInspector] public bool showRightArrow;
    /// <summary>
    /// Last state sent to the animator; cleared on enable so a press after re-enabling fires "On"
    /// again.
    /// </summary>
    private bool leftArrowDown;
    private bool rightArrowDown;
    private Vector3 pressedScale = new Vector3(0.75f, 0.75f, 0.75f);
    private Vector3 pressedScaleRightArrow = new Vector3(-0.75f, 0.75f, 0.75f);
    private Vector3 upScale = new Vector3(1f, 1f, 1f);
    private Vector3 upScaleRightArrow = new Vector3(-1f, 1f, 1f);

    // Use this for initialization
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
    }


    void OnEnable()
    {
        leftArrowDown = false;
        rightArrowDown = false;
    }

    // Update is called once per frame
    void Update()
    {
        leftArrow.gameObject.SetActive(showLeftArrow);
        rightArrow.gameObject.SetActive(showRightArrow);
    }


    public void PressLeftArrow(bool _down)

    {
        // Repeated calls with the same state send nothing; true sends "On", false sends "Off".
        if (_down != leftArrowDown)
        {
            leftArrowDown = _down;
            leftArrow.SetTrigger(leftArrowDown ? "On" : "Off");
        }
    }

    public void PressRightArrow(bool _down)

    {
        if (_down != rightArrowDown)
        {
            rightArrowDown = _down;
            rightArrow.SetTrigger(rightArrowDown ? "On" : "Off");
        }
    }
}
