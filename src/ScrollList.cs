/*
 * Scrolls the Scrollable child vertically while the pointer drags over this rect. The position is
 * clamped between a top limit from Top and a bottom limit worked out from the last child's lower
 * edge plus Bottom. On a resize, Scrollable is stretched to the container width and the position
 * is clamped again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollList : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    readonly float SCROLL_SPEED = 1.5f;

    public GameObject Scrollable;
    public int Top;
    public int Bottom;
    
    private Vector2 lastMouse;
    private RectTransform containerRectTransform;

    public void Start()
    {
        // Sets the starting scroll position to the top limit, and caches the container rect for a
        // drag that comes before any dimension change.
        containerRectTransform = GetComponent<RectTransform>();
        Scrollable.transform.localPosition = new Vector3(0, -this.Top, Scrollable.transform.localPosition.z);
    }

    public void OnRectTransformDimensionsChange()
    {
        // The container rect is cached here too, for UpdatePosition.
        containerRectTransform = GetComponent<RectTransform>();
        // Keeps the content as wide as the container.
        Scrollable.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, containerRectTransform.sizeDelta.x);
        // A zero delta only applies the clamps again for the new size.
        this.UpdatePosition(0);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 position;
        if (this.TransformMousePosition(eventData, out position)) {
            // Records the start point so the first OnDrag delta is measured from where the drag
            // began.
            lastMouse = position;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 position;
        if (!this.TransformMousePosition(eventData, out position)) {
            return;
        }

        var delta = position.y - lastMouse.y;

        this.lastMouse = position;

        this.UpdatePosition(delta);
    }

    private void UpdatePosition(float deltaY)
    {
        var y = Scrollable.transform.localPosition.y;
        // Movement is scaled by 1.5 and truncated; 10 units of drag give 15.
        y += (int)(deltaY * SCROLL_SPEED);

        var count = Scrollable.transform.childCount;
        // With no children the computed position is dropped, so the scroll position stays as it
        // was.
        if (count == 0) return;

        // The container's offsetMin.y minus offsetMax.y is its negated sizeDelta.y. With the last
        // child's offsetMin.y at -1500, a container height of 1000 and Bottom 50, the limit is
        // 550.
        var bottomTop = -Scrollable.transform.GetChild(count - 1).GetComponent<RectTransform>().offsetMin.y + (
            containerRectTransform.offsetMin.y - containerRectTransform.offsetMax.y
            ) + this.Bottom;

        if (y > bottomTop) y = bottomTop;
        // Applied last, so the top limit wins when the content is shorter than the container.
        if (y < -this.Top) y = -this.Top;

        Scrollable.transform.localPosition = new Vector3(0, y, 0);
    }

    private bool TransformMousePosition(PointerEventData eventData, out Vector2 position)
    {
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(this.GetComponent<RectTransform>(),
            eventData.position, eventData.pressEventCamera, out position)) {
            return false;
        }
        return true;
    }
}
