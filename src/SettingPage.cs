/*
 * Settings page that loads sound, music, camera sensitivity and camera effect into its controls
 * when opened. Changes are written back through the sound and user managers, and logout is
 * forwarded to the auth manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingPage : Page
{

    public Text soundText;
    public Text musicText;
    public Text sensitivityText;
    public Slider sensitivitySlider;
    public Dropdown camEffect;


    

    public void ToggleSound()
    {
        bool sound = SoundManager.toggleSound();

        setText(soundText, sound);
    }
    public void ToogleMusic()
    {
        bool music = SoundManager.toggleMusic();

        setText(musicText, music);
    }

    public void SetSensitivity()
    {
        float val = Manager<UserManager>.GetInstance().SetSensitivity(sensitivitySlider.value);

        // The label shows the stored sensitivity read back from the user manager, not the raw
        // slider value.
        sensitivityText.text = Manager<UserManager>.GetInstance().getCameraSensitivity().ToString();
        
    }
    public void SetCameraEffect()
    {
        // Stores the dropdown index. Unlike the in-match menu, nothing is pushed to a camera rig
        // here.
        int i = Manager<UserManager>.GetInstance().SetCameraEffect(camEffect.value);
      
    }
    
    public override void Open(int index = 0)
    {

        setText(soundText, Manager<SoundManager>.Instance.soundOn);
        setText(musicText, Manager<SoundManager>.Instance.musicOn);

        sensitivitySlider.value = Manager<UserManager>.GetInstance().getCameraSensitivity();
        // The label copies the slider after assignment, so it matches any clamping by the slider.
        sensitivityText.text = sensitivitySlider.value.ToString();

        camEffect.value = Manager<UserManager>.GetInstance().getCameraEffect();

        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }



    private void setText(Text iText, bool isON)
    {
        iText.text = (isON) ? "ON" : "OFF";
    }


    public void LogOut()
    {
        Manager<AuthManager>.GetInstance().LogOut();
    }
}
