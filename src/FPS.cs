/*
 * Shows the frame rate while Main enables it, averaging over windows just over half a second, and
 * hides the label otherwise.
 */
using TMPro;
using UnityEngine;

public class FPS : MonoBehaviour
{
  public TMP_Text FrameRateText;

  private int frames;
  private float time;

  private void Update()
  {
    if (Main.Instance.IsFPSEnabled())
    {
      FrameRateText.gameObject.SetActive(true);

      ++frames;
      // Example: 31 frames over 0.51 seconds shows 60.
      time += Time.deltaTime;
      if (time > 0.5f)
      {
        FrameRateText.text = ""+(int)(frames / time);
        time = 0.0f;
        frames = 0;
      }
    }
    else
    {
      FrameRateText.gameObject.SetActive(false);
    }
  }
}
