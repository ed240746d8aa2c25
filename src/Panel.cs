using UnityEngine;

/// <summary>
/// A UI screen shown and hidden through named transitions (triggers on its Animator)
/// </summary>
public class Panel : MonoBehaviour
{
    public string defaultOnTransition = "On";       // Transition that brings the panel in
    public string defaultOffTransition = "Off";     // Transition that takes the panel out

    /// <summary>
    /// Performs a transition: the off transition leaves the panel inactive, any other activates it
    /// </summary>
    public void Transition(string transition)
    {
        Animator animator = GetComponent<Animator>();

        if (transition == defaultOffTransition)
        {
            if (animator != null)
            {
                animator.SetTrigger(transition);
            }

            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);

            if (animator != null)
            {
                animator.SetTrigger(transition);
            }
        }
    }

    /// <summary>
    /// Performs the default off transition
    /// </summary>
    public void PerformDefaultTransitionOff()
    {
        Transition(defaultOffTransition);
    }
}
