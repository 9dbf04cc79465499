/*
 * Runs the in-match HUD. Initialize subscribes to the match manager's score event, while Update
 * polls its timer every frame. The menu relays chat and drives a pause panel whose sound, music,
 * sensitivity and camera-effect controls read and write user settings and push changes to the
 * camera rig. Open starts with the pause panel hidden and touch controls shown; Close hides the
 * touch controls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayMenu : Page {

   

    public GameObject CF_Rig;
    #region UI Elements
    

    public List<Text> redScoreTexts;
    public List<Text> blueScoreTexts;

    public InputField chatInput;
    public MessageFeed mFeed;

    public GameObject pauseGO;


    public Text minute;
    public Text seconds;


    [Header("Pause Menu")]
    public Text soundText;
    public Text musicText;
    public Text sensitivityText;
    public Slider sensitivitySlider;
    public Dropdown camEffect;


    private int GameTime;

    #endregion

    public override void Initialize()
    {
        // UpdateRoomScore runs whenever the match manager raises this event, so scores only update
        // after Initialize has run.
        MatchNetworkManager.GetInstance().UpdateRoomScore += UpdateRoomScore;
        ControlFreak2.CF2Input.activeRig.ShowOrHideTouchControls(false, true);
        mFeed.Init();
        pauseGO.SetActive(false);
    }


    public override void Open(int index)
    {
        Pause(0);
        gameObject.SetActive(true);
        ControlFreak2.CF2Input.activeRig.ShowOrHideTouchControls(true);
    }
    public override void Close()
    {
        ControlFreak2.CF2Input.activeRig.ShowOrHideTouchControls(false);
        gameObject.SetActive(false);
    }


    public void Update()
    {
        // Labels are rewritten only when the manager's time changes. For example, 125 seconds
        // shows minute "2" and seconds ":05".
        if(GameTime != MatchNetworkManager.GetInstance().GameTime)
        {
            GameTime = MatchNetworkManager.GetInstance().GameTime;

            minute.text = (GameTime / 60).ToString();
            seconds.text = ":"+ (GameTime % 60).ToString().PadLeft(2, '0');
        }
    }
    private void UpdateRoomScore()
    {
        // Every red label gets the same total and every blue label gets the same total, so several
        // HUD spots can show one score.
        for (int i = 0; i < redScoreTexts.Count; i++)
        {
            redScoreTexts[i].text = MatchNetworkManager.GetInstance().RedScore.ToString();
        }

        for (int i = 0; i < blueScoreTexts.Count; i++)
        {
            blueScoreTexts[i].text = MatchNetworkManager.GetInstance().BlueScore.ToString();
        }
    }

    public void OpenScoreBoard()
    {
        Manager<GameMenu>.GetInstance().OpenPage(GameMenuSpace.Pages.Scoreboard, (int)MatchNetworkManager.GetInstance().gameMode); 
    }

    public void FocusOnChat()
    {
        // Activating and then selecting the field puts keyboard focus into chat.
        chatInput.ActivateInputField();
        chatInput.Select();
    }
    public void SendChat()
    {
        // Empty text sends nothing, and the field is cleared only after a send.
        if (string.IsNullOrEmpty(chatInput.text))
            return;

        MatchNetworkManager.GetInstance().sendChat(chatInput.text);
        chatInput.text = string.Empty;
    }

    public void Pause(int _pause)
    {
        // Any nonzero argument pauses. The panel's controls are refreshed from stored settings
        // only when the panel is being shown.
        bool gp_Pause = _pause != 0;

        pauseGO.SetActive(gp_Pause);

        if (gp_Pause)
        {
            OpenPause();
        }
    }
    public void LeaveGame()
    {
        MatchNetworkManager.GetInstance().LeaveMatch();
    }


    private void OpenPause()
    {

        setText(soundText, Manager<SoundManager>.Instance.soundOn);
        setText(musicText, Manager<SoundManager>.Instance.musicOn);

        // The slider is set first and the label then copies the slider's value, so the label
        // matches any clamping the slider applies.
        sensitivitySlider.value = Manager<UserManager>.GetInstance().getCameraSensitivity();
        sensitivityText.text = sensitivitySlider.value.ToString();

        camEffect.value = Manager<UserManager>.GetInstance().getCameraEffect();
    }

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
        // The value returned by the user manager, not the raw slider value, goes to the camera
        // rig. The label then reads the stored sensitivity back.
        float val = Manager<UserManager>.GetInstance().SetSensitivity(sensitivitySlider.value);

        sensitivityText.text = Manager<UserManager>.GetInstance().getCameraSensitivity().ToString();

        CameraRig.GetInstance().SetSensitivity(val);
    }
    public void SetCameraEffect()
    {
        // The index returned by the user manager is what gets applied to the camera rig.
        int i = Manager<UserManager>.GetInstance().SetCameraEffect(camEffect.value);

        CameraRig.GetInstance().SetEffect(i);
    }
    private void setText(Text iText, bool isON)
    {
        iText.text = (isON) ? "ON" : "OFF";
    }
}
