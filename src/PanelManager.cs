using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds panels by ID so they can be transitioned from anywhere
/// </summary>
public class PanelManager : MonoBehaviour
{
    public static PanelManager Instance;            // Singleton

    [System.Serializable]
    public class PanelEntry
    {
        public PanelID id;
        public Panel panel;
    }

    public List<PanelEntry> panels = new List<PanelEntry>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Performs a transition on the panel registered with the given ID
    /// </summary>
    public void Transition(PanelID id, string transition)
    {
        foreach (PanelEntry entry in panels)
        {
            if (entry.id == id)
            {
                entry.panel.Transition(transition);
            }
        }
    }
}
