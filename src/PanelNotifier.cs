using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a list of panel transitions set up in the scene (e.g. from a button)
/// </summary>
public class PanelNotifier : MonoBehaviour
{
    [System.Serializable]
    public class PanelTransition
    {
        public Panel panel;                         // Panel to transition
        public string transition;                   // Name of the transition to perform
    }

    public List<PanelTransition> transitions = new List<PanelTransition>();

    /// <summary>
    /// Performs every configured transition in order
    /// </summary>
    public void TransitionAll()
    {
        foreach (PanelTransition entry in transitions)
        {
            entry.panel.Transition(entry.transition);
        }
    }
}
