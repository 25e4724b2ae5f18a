// Engine stand-in: a plain replacement for UnityEngine.EventSystems (UIBehaviour, EventSystem, pointer events). No part of the game.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnRectTransformDimensionsChange() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private GameObject selected;

        // The live event system; a scene without one gets one made on first use.
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => !s);
                // Unity's EventSystem.current is null when no event system is live; only this stub
                // makes one.
                if (systems.Count == 0) new GameObject("EventSystem").AddComponent<EventSystem>().Register();
                return systems[0];
            }
        }

        public GameObject currentSelectedGameObject => selected;

        /// <summary>
        /// Only stores the object; Unity's SetSelectedGameObject also sends deselect and select
        /// events to the old and new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        private void Register()
        {
            if (!systems.Contains(this)) systems.Add(this);
        }

        protected override void OnEnable() => Register();
        protected override void OnDisable() => systems.Remove(this);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerMoveHandler { void OnPointerMove(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}
