/*
 * Shows each mini game's help popup only the first time, remembered in PlayerPrefs. If the help
 * was seen before, the callback runs at once. Otherwise the callback waits on OnClose, and closing
 * runs it and stores the flag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HelpScreen : MonoBehaviour
{
  public UnityEvent OnClose;
  public TMP_Text Body;
  public TMP_Text Title;

  public Sprite[] CorkerSprites;
  public Image CorkerImage;

  private string key;

  public void OnCloseButton()
  {
    gameObject.SetActive(false);

    OnClose.Invoke();
    // Listeners are removed so each queued callback runs only once.
    OnClose.RemoveAllListeners();

    // key is the one set by the most recent AlreadySeen call.
    PlayerPrefs.SetInt(key, 1);
  }

  public void BatterMiniGame(UnityAction callback)
  {
    if (AlreadySeen("batter_mini_game", callback))
      return;

    SetText(CorkerMood.JOY, "Powerful Batter Boost!",
      "• Give the screen a jolly tap as the ball zips into the sweet spot!\n" +
      "• The nearer to the red zone, the mightier your batter power!");
  }

  public void BowlerMiniGame(UnityAction callback)
  {
    if (AlreadySeen("bowler_mini_game", callback))
      return;

    SetText(CorkerMood.LAUGHTER, "Spin 'n' Win Bowler Boost!",
      "• Drag that ball with zigzag zest!\n" +
      "• Bash the blue button when off-center.\n" +
      "• Faster spin, wonkier hit, bigger power-up hit!");
  }

  private bool AlreadySeen(string name, UnityAction callback)
  {
    key = "HELP_" + name;
    
    if (PlayerPrefs.GetInt(key, 0) > 0)
    {
      callback.Invoke();
      return true;
    }

    OnClose.AddListener(callback);
    return false;
  }

  public void SetText(CorkerMood mood, string title, string body)
  {
    // The mood's numeric value indexes CorkerSprites.
    CorkerImage.sprite = CorkerSprites[(int)mood];
    Title.text = title;
    Body.text = body;
    gameObject.SetActive(true);
  }
}
