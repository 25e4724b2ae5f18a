/*
 * Binds the settings sliders to SoundManager's effects and music volumes, and toggles the FPS
 * display through Main, showing its state as a green ON or a black OFF.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingsMenuHandler : CricketMenu
{
        public Button BackButton;
    public Slider FxVolume;
    public Slider MusicVolume;
    public AudioClip Clip;
    public TMP_Text FPSText;

    float nextPlay;

    public override void OnStart()
    {
        FxVolume.value = SoundManager.Instance.FXGetVolume();
        MusicVolume.value = SoundManager.Instance.MusicGetVolume();

        UpdateFPS();
    }

    public void OnFPSButton()
    {
        Main.Instance.SetFPSEnabled(!Main.Instance.IsFPSEnabled());

        UpdateFPS();
    }

    private void UpdateFPS()
    {
        if (Main.Instance.IsFPSEnabled())
        {
            FPSText.text = "ON";
            FPSText.color = new Color(0.42f, 1.0f, 0.0f);
        }
        else
        {
            FPSText.color = Color.black;
            FPSText.text = "OFF";
        }
    }

    public void OnBackButton()
    {
                SwitchBack();
    }

        public void OnFXVolumeChange()
        {
                SoundManager.Instance.FXSetVolume(FxVolume.value);

                // Dragging the effects slider fires many changes, so the sample clip plays at most
                // once per half second. nextPlay starts at 0, so the first change plays it.
                if (Time.time > nextPlay)
                {
                        SoundManager.Instance.FXPlay(Clip);

                        nextPlay = Time.time + 0.5f;
                }
        }

        public void OnMusicVolumeChange()
    {
                SoundManager.Instance.MusicSetVolume(MusicVolume.value);
    }
}
