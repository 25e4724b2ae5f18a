// Engine stand-in: a plain replacement for UnityEngine's Sprite. No part of the game.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        // A blank sprite asset, as a loaded scene's empty field gets.
        internal Sprite() { name = ""; }

        /// <summary>A sprite showing rect of texture; nothing is drawn, so pivot and pixels per unit are not kept.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect };
    }
}
