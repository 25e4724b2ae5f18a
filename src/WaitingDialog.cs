/*
 * A waiting overlay with text. Show attaches it to a parent and stretches it over that parent,
 * with either a dimmed full-screen background or a clear one with a shadow. Close detaches and
 * destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WaitingDialog : MonoBehaviour
{
    public TMP_Text Text;
    public GameObject Shadow;
    public Image BackgroundImage;

    private RectTransform rectTransform;

    public void Start()
    {
        this.rectTransform = GetComponent<RectTransform>();
        this.rectTransform.localScale = new Vector3(1, 1, 1);
        this.rectTransform.anchoredPosition = new Vector2(0, 0);
    }

    public void Show(GameObject parent, bool fullScreen, string text)
    {
        base.gameObject.SetActive(true);

        // The anchor and size settings below make it fill the parent whatever position the
        // reparenting kept.
        base.transform.SetParent(parent.transform);

        RectTransform rt = GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        // Anchors from 0 to 1 with a zero sizeDelta make the rect exactly cover the parent.
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = Vector2.zero;

        this.Text.text = text;

        if (fullScreen) {
            Shadow.SetActive(false);
            this.BackgroundImage.color = new Color(0, 0, 0, 0.75f);
        } else {
            Shadow.SetActive(true);
            this.BackgroundImage.color = new Color(0, 0, 0, 0f);
        }

    }

    public void Close()
    {
        base.gameObject.SetActive(false);
        
        // Detached first because the Destroy calls below only take effect at the end of the frame.
        base.transform.SetParent(null);
        GameObject.Destroy(base.gameObject);
        GameObject.Destroy(this);
    }
}
