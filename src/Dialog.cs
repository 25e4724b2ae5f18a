/*
 * Base dialog that removes its object when closed, and closes whenever Escape is pressed.
 */
using UnityEngine;

public class Dialog : MonoBehaviour
{
  public void OnOpen()
  {
  }

  public void OnClose()
  {
    transform.SetParent(null);
    transform.SetParent(null);
    Destroy(gameObject);
    Destroy(this);
  }

  public void Update()
  {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      OnClose();
    }
  }

  public void Show()
  {
    OnOpen();
  }
}
