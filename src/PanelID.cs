/// <summary>
/// Panels that can be reached through the PanelManager
/// </summary>
public enum PanelID
{
    LowPRSS
}
