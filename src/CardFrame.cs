/*
 * Asset holding the two card images, a Result and two text lines. GetCard1 and GetCard2 return the
 * first animation frame's texture when that card has frames, and otherwise the still image.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "SpinCricket/CardFrame")]
public class CardFrame : ScriptableObject
{
    public Texture2D Card1;
    public Texture2D Card2;

    public Result Result;
    public string Line1;
    public string Line2;

    public AnimFrame[] CardAnim1;
    public AnimFrame[] CardAnim2;

    public Texture2D GetCard1() {
        return CardAnim1.Length == 0 ? Card1 : CardAnim1[0].Card;
    }

    public Texture2D GetCard2()
    {
        return CardAnim2.Length == 0 ? Card2 : CardAnim2[0].Card;
    }

    [Serializable]
    public class AnimFrame
    {
        public Texture2D Card;
        public float duration;
    }
}
