/*
 * Floating on-screen stick. A pointer-down shows the background at the touch point and starts
 * tracking. Update then follows the touch whose finger id is m_Id (the mouse for a mouse button's
 * negative id), moves the foreground knob to it and
 * clamps the knob within 100 local units of its parent origin. A pointer-up hides both images and
 * resets tracking. The axis flags are derived from axesToUse on enable, and the clamped offset is
 * passed to UpdateVirtualAxes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Thumbstick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float Xsensitivity = 1.0f;
    public float Ysensitivity = 1.0f;
    /// <summary>
    /// -2 means no tracked pointer. OnPointerUp restores it, and Update follows nothing while it
    /// holds.
    /// </summary>
    int m_Id = -2;
    public enum AxisOption
    {
        // Options for which axes to use
        Both, // Use both
        OnlyHorizontal, // Only horizontal
        OnlyVertical // Only vertical
    }

    public AxisOption axesToUse = AxisOption.Both; // The options for the axes that the still will use
    private Vector3 m_StartPos;
    private Vector2 m_PreviousDelta;  // the movement from the frame before.
    private Vector3 m_JoytickOutput;  // the final output
    private bool m_UseX;  // Toggle for using the x axis
    private bool m_UseY;  // Toggle for using the Y axis
    private bool m_Dragging;
    Vector2 m_PreviousTouchPos;

    public Image m_ThumbBackground;
    public Image m_ThumbForeground;

    private Vector3 m_PreviousMouse;
    public Canvas m_Canvas;

    void OnEnable()
    {
        CreateVirtualAxes();
        m_ThumbBackground.enabled = false;
        m_ThumbForeground.enabled = false;
    }

    void Start()
	{
        Input.multiTouchEnabled = true;
    }

    void CreateVirtualAxes()
    {
        // set axes to use
        m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
        m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);
    }


    void UpdateVirtualAxes(Vector3 value)
    {
        if (m_UseX)
        {
        }

        if (m_UseY)
        {
        }
    }


    public void OnPointerDown(PointerEventData data)
    {
        m_ThumbBackground.enabled = true;
        m_ThumbForeground.enabled = true;

        Vector2 screenPoint;
        // The screen position is converted into canvas-local space with the canvas camera and then
        // back to world space, so placement follows that camera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Canvas.transform as RectTransform, data.position, m_Canvas.worldCamera, out screenPoint);

        m_ThumbBackground.transform.position = m_Canvas.transform.TransformPoint(screenPoint);


        m_Dragging = true;
        m_Id = data.pointerId;
    }


    void Update()
    {
        if (!m_Dragging) {
            return;
        }

        Vector2 screenPoint;
        int index = System.Array.FindIndex(Input.touches, t => t.fingerId == m_Id);

        if (index >= 0){
            screenPoint = Input.GetTouch(index).position;
        }else if (m_Id < 0 && m_Id != -2){
            screenPoint = Input.mousePosition;
        }else{
            return;
        }

        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Canvas.transform as RectTransform, screenPoint, m_Canvas.worldCamera, out screenPoint);

        m_ThumbForeground.transform.position = m_Canvas.transform.TransformPoint(screenPoint);

        // Example: a knob offset of (120, 160) has length 200 and clamps to (60, 80), while an
        // offset of (30, 40) is kept as is.
        Vector2 clamped = Vector2.ClampMagnitude(m_ThumbForeground.rectTransform.localPosition, 100);

        m_ThumbForeground.rectTransform.localPosition = clamped;

        this.UpdateVirtualAxes(new Vector3(clamped.x, clamped.y, 0f));
    }

    public void OnPointerUp(PointerEventData data)
    {
        m_Dragging = false;
        m_Id = -2;
        UpdateVirtualAxes(Vector3.zero);

        m_ThumbBackground.enabled = false;
        m_ThumbForeground.enabled = false;
    }
}
