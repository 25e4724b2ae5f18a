/*
 * A confirmation dialog. Show puts it under a given parent, stretches it to fill that parent, sets
 * the message and picks either a dimmed full-screen backdrop or a clear backdrop with a shadow. A
 * Yes or No click fires the matching UnityEvent, then destroys the dialog. Passing null as a
 * button's text hides that button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class AreYouSure : MonoBehaviour
{

   	public UnityEvent Yes;
	public UnityEvent No;
	public TMP_Text Text;
	public TMP_Text YesButtonText;
	public TMP_Text NoButtonText;
	public GameObject YesButton;
	public GameObject NoButton;
	public GameObject Shadow;
	public Image BackgroundImage;


	private RectTransform rectTransform;


	public void Start() {

		rectTransform = GetComponent<RectTransform>();
		rectTransform.localScale = new Vector3(1f, 1f, 1f);
		rectTransform.anchoredPosition = new Vector2(0f, 0f);
	}


	public void Show(GameObject parent, bool fullScreen, string text)  {
	
		gameObject.SetActive(true);
		transform.SetParent(parent.transform);

		RectTransform rt = GetComponent<RectTransform>();

		// Zero anchors-to-one with zero sizeDelta and position make the dialog cover the parent's
		// whole rect, whatever layout it had before.
		rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
		rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = Vector2.zero;

		Text.text = text;

		if (fullScreen) {
			Shadow.SetActive(false);
			BackgroundImage.color = new Color(0f, 0f, 0f, 0.75f);
		} else {
			Shadow.SetActive(true);
			BackgroundImage.color = new Color(0f, 0f, 0f, 0f);
		}

	}

	public void SetYesButtonText(string text) {

		YesButtonText.text = text;

		// The button is only ever hidden here, so a reused dialog keeps it hidden.
		if (text == null) {
			YesButton.SetActive(false);
		}
	}

	public void SetNoButtonText(string text) {

		NoButtonText.text = text;

		if (text == null) {
			NoButton.SetActive(false);
		}


	}



	public void OnYesClick() {

		// Listeners run before Close, while the dialog is still alive.
		Yes.Invoke();
		Close();
	}


	public void OnNoClick() {

		No.Invoke();
		Close();
	}



	private void Close() {

		gameObject.SetActive(false);
		transform.SetParent(null);

		Destroy(gameObject);
		Destroy(this);

	}






}
