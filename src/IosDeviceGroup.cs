/// <summary>
/// A group of iOS devices (set up in the inspector)
/// </summary>
[System.Serializable]
public class IosDeviceGroup
{
}
