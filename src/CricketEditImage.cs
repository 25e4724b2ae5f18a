/*
 * Lets the user pan and pinch-zoom an image by dragging on this UI element, keeping an offset and
 * a zoom factor that other code reads through GetOffset and GetZoom or sets through SetOffset and
 * SetZoom. Pointer down and up events count the tracked pointers and record each one's last
 * position in the element's local coordinates. Drag events then pan with one pointer and zoom with
 * two, and each drag on a tracked pointer fires OnOffsetChange so listeners can apply the new
 * values. Start must run before any pointer event, because it allocates the position slots and
 * sets zoom to 1.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CricketEditImage : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public UnityEvent OnOffsetChange;

    public RawImage Image;

    public float ZoomScale;

    // the offsets from the current position
    private Vector2 offset;

    private Vector2[] lastPosition;
    private float initialDistance;
    private float zoom;
    private float initialZoom;
    private int touchCount;

    // Start is called before the first frame update
    void Start()
    {
        zoom = 1;
        lastPosition = new Vector2[2];
    }

    public void SetTexture(Texture2D texture)
    {
        Image.texture = texture;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        int id = TrackedSlot(eventData);
        if (id < 0) return;
        TransformMousePosition(eventData, out lastPosition[id]);
        ++touchCount;
        // When the second pointer lands, the current finger spacing and zoom become the baseline
        // that later two-pointer drags scale from.
        if (touchCount == 2)
        {
            initialDistance = (lastPosition[0] - lastPosition[1]).magnitude;
            initialZoom = zoom;
        }
    }

    // Only pointer ids 0 and 1 are tracked, because they index the two-slot lastPosition
    // array; the left mouse button (id -1) takes slot 0, and other mouse buttons give -1.
    static int TrackedSlot(PointerEventData eventData)
    {
        int id = eventData.pointerId == -1 ? 0 : eventData.pointerId;
        return id < 0 || id > 1 ? -1 : id;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        int id = TrackedSlot(eventData);
        if (id < 0) return;
        TransformMousePosition(eventData, out lastPosition[id]);
        --touchCount;
    }

    public void OnDrag(PointerEventData eventData)
    {
        int id = TrackedSlot(eventData);
        if (id < 0) return;

        Vector2 position;
        TransformMousePosition(eventData, out position);

        // One pointer pans by adding its movement in local units to offset, so a drag from (10,
        // 10) to (25, 5) adds (15, -5).
        if (touchCount == 1)
        {
            Vector2 delta = position - lastPosition[id];
            offset += delta;
            lastPosition[id] = position;
        }
        else
        {
            lastPosition[id] = position;
            float dist = (lastPosition[0] - lastPosition[1]).magnitude;
            // Two pointers zoom in proportion to their spacing: fingers 100 apart at the start
            // with zoom 1 give zoom 1.5 once they are 150 apart.
            zoom = initialZoom * (dist / initialDistance);
        }

        OnOffsetChange.Invoke();
    }

    public Vector2 GetOffset()
    {
        return offset;
    }
    public float GetZoom()
    {
        return zoom;
    }

    public void SetZoom(float zoom)
    {
        this.zoom = zoom;
    }

    public void SetOffset(float x, float y)
    {
        offset.x = x;
        offset.y = y;
    }

    /// <summary>
    /// Converts the screen point into the element's local rect coordinates and writes the result
    /// into position.
    /// </summary>
    private bool TransformMousePosition(PointerEventData eventData, out Vector2 position)
    {
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out position))
        {
            return false;
        }
        return true;
    }

}
