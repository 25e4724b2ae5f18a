// Engine stand-in: a plain replacement for UnityEngine.RectTransform. No part of the game.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        private Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f), size = new Vector2(100, 100);

        public Vector2 anchorMin { get => min; set => Resize(ref min, value); }
        public Vector2 anchorMax { get => max; set => Resize(ref max, value); }
        public Vector2 sizeDelta { get => size; set => Resize(ref size, value); }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// In this stub, anchoredPosition is simply localPosition's x and y, whatever the anchors
        /// are. In Unity it is measured from the anchors' reference point in the parent, so the two
        /// differ once the anchors or the parent's pivot are off centre.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect { get { Vector2 s = Size; return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y); } }
        public Vector2 offsetMin => anchoredPosition - new Vector2(size.x * pivot.x, size.y * pivot.y);
        public Vector2 offsetMax => anchoredPosition + new Vector2(size.x * (1 - pivot.x), size.y * (1 - pivot.y));

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            Vector2 parentSize = ParentSize, s = size;
            if (axis == Axis.Horizontal) s.x = value - parentSize.x * (max.x - min.x);
            else s.y = value - parentSize.y * (max.y - min.y);
            sizeDelta = s;
        }

        private Vector2 ParentSize => parent is RectTransform p ? p.Size : Vector2.zero;

        // The rect's size: the anchors' share of the parent's size plus sizeDelta.
        internal Vector2 Size
        {
            get
            {
                Vector2 p = ParentSize;
                return new Vector2(p.x * (max.x - min.x) + size.x, p.y * (max.y - min.y) + size.y);
            }
        }

        private void Resize(ref Vector2 field, Vector2 value)
        {
            Vector2 before = Size;
            field = value;
            if (Size != before) SizeChanged();
        }

        // OnRectTransformDimensionsChange here and on the children stretched with this rect.
        internal void SizeChanged()
        {
            Engine.DimensionsChanged(this);
            foreach (Transform child in children.ToArray())
                if (child is RectTransform r && r.min != r.max) r.SizeChanged();
        }

        internal override void CopyLayout(Transform other)
        {
            base.CopyLayout(other);
            if (!(other is RectTransform r)) return;
            min = r.min;
            max = r.max;
            size = r.size;
            pivot = r.pivot;
        }
    }
}
