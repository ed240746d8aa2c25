/*
 * Stores inspector-set padding amounts for a layout group, one per device class, plus a horizontal
 * flag and a camera reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPaddingChanger : MonoBehaviour
{
    public LayoutGroup layoutGroup;

    public int ipadPadding;
    public int iphonePadding;
    public int iphoneOldPadding;

    public bool horizontalPadding = true;

    private int leftSize;
    private int rightSize;

    public Camera cameraEnabled;

    void Awake()
    {
       
    }
}
