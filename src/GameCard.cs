/*
 * Displays a photo texture on a card mesh and plays its in and out animations. Load and
 * LoadTexture put the texture in material slot 0 and scale the card's height to the photo's shape.
 * SetCardAnim triggers the Animator and marks the card as playing. The LANDING animation event
 * plays a random landing sound, and any other event clears the playing flag.
 */
using UnityEngine;

public class GameCard : MonoBehaviour
{
  public Material PhotoMaterial;
  public GameObject Card;
  public AudioClip[] LandingClips;

  private bool isPlaying;

  private Texture2D rawTexture;

  public void OnAnimationEvent(string e)
  {
    if (e == "LANDING")
    {
      if (LandingClips != null)
      {
        SoundManager.Instance.FXPlayRandom(LandingClips);
        // Clearing the clips makes the landing sound play only once for this card.
        LandingClips = null;
      }
    }
    else
      isPlaying = false;
  }

  public void SetActive(bool active)
  {
    gameObject.SetActive(active);
  }

  public void LoadTexture(Texture2D texture, Vector2 size)
  {
    MeshRenderer renderer = Card.GetComponent<MeshRenderer>();

    Material m = new Material(PhotoMaterial);
    m.name = "GameCard/Material/" + texture.name;
    m.SetTexture("_MainTex", texture);
    // Only slot 0 is replaced; slot 1 is kept.
    renderer.materials = new Material[] { m, renderer.materials[1] };

    float x = transform.localScale.x;
    // Example: size 800x600 and X scale 2 give Y scale 1.5.
    float y = size.y * x / size.x;
    float z = transform.localScale.z;
    transform.localScale = new Vector3(x, y, z);
  }

  public void Load(Texture2D t)
  {
    if (t == null)
      return;

    float x, y;

    // Load the texture
    if (rawTexture != t)
    {
      MeshRenderer renderer = Card.GetComponent<MeshRenderer>();

      Material m = new Material(PhotoMaterial);
      m.name = "GameCard/Material/" + t.name;
      m.SetTexture("_MainTex", t);
      renderer.materials = new Material[] { m, renderer.materials[1] };

      rawTexture = t;
    }

    x = transform.localScale.x;
    // A name ending in "_h" gives a 4:3 landscape card and one ending in "_v" a portrait card;
    // e.g. X scale 3 gives Y scale 2.25 or 4.
    if (t.name.EndsWith("_h"))
      y = x * 0.75f;
    else if (t.name.EndsWith("_v"))
      y = x / 0.75f;
    else
      y = x;
    float z = transform.localScale.z;
    transform.localScale = new Vector3(x, y, z);
  }

  public void RandomInAnim()
  {
    // The integer Range excludes its maximum, so this picks animation 1, 2 or 3.
    SetCardAnim("IN", Random.Range(1, 4));
  }

  public void RandomOutAnim()
  {
    SetCardAnim("OUT", Random.Range(1, 4));
  }

  public void SetCardAnim(string trigger, int anim)
  {
    SetActive(true);

    Animator animator = Card.GetComponent<Animator>();
    animator.SetInteger("ANIM", anim);
    animator.SetTrigger(trigger);
    isPlaying = true;
  }

  public bool IsAnimPlaying()
  {
    return isPlaying;
  }
}
