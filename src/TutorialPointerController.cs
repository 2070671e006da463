/*
 * Moves this UI element every LateUpdate so that it follows a TutorialPointerTarget on screen. The
 * target's world position plus m_Offset is projected through the camera of the target's category,
 * then rescaled from screen pixels to the canvas size. With no target set, the pointer stays where
 * it is.
 */
using UnityEngine;

public class TutorialPointerController : MonoBehaviour
{
    public Camera CanvasCamera;

    public RectTransform CanvasRectTransform;

    private TutorialPointerTarget m_Target;

    private RectTransform m_RectTransform;
    private RectTransform RectTransform { 
        get { 
            if(m_RectTransform == null)
                m_RectTransform = GetComponent<RectTransform>();
            return m_RectTransform;
        }
        set{ m_RectTransform = value; }
    }

    private Vector2 m_Offset = Vector2.zero;

    private void LateUpdate()
    {
        if (m_Target == null)
            return;

        Camera lCurrentCategoryCamera = CameraUtils.GetCamera(m_Target.TargetCamera);
        Vector2 lPointerNewPosition = lCurrentCategoryCamera.WorldToScreenPoint(m_Target.gameObject.transform.position + new Vector3(m_Offset.x, m_Offset.y, 0));
        // Pixels are converted proportionally into canvas units; for example, x = 960 on a
        // 1920-pixel-wide screen with a canvas 1280 wide gives an anchored x of 640.
        lPointerNewPosition = new Vector2(lPointerNewPosition.x / Screen.width * CanvasRectTransform.sizeDelta.x, lPointerNewPosition.y / Screen.height * CanvasRectTransform.sizeDelta.y);
        RectTransform.anchoredPosition = lPointerNewPosition;
    }

    public void SetPointerTarget(TutorialPointerTarget aTarget)
    {
        m_Target = aTarget;
        // Clearing the target also resets the pointer's scale to one.
        if (aTarget == null)
            transform.localScale = Vector3.one;
    }

    public void SetPointerOffset(Vector2 aOffset)
    {
        m_Offset = aOffset;
    }
}
