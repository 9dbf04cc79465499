/*
 * Acts as the menu's central controller, managing pages and popups. ManagerAwake turns the
 * inspector list into a page lookup and hard-closes every page. Start hooks AuthManager's
 * early-login results to choose the first page or show an error. OpenPage closes the current page
 * before fading in the next one. Popups are addressed by index: 0 is a message with an optional
 * accept callback, 1 has accept and decline callbacks, and 2 is a status message without
 * callbacks. Stored callbacks are cleared after either button is pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab;
using PlayFab.CloudScriptModels;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class MainMenu : Manager<MainMenu>
{
    /// <summary>
    /// This pairs a popup root with its text. allPopUp is indexed directly at 0, 1 and 2, so it
    /// must hold at least three entries in that order.
    /// </summary>
    [System.Serializable]
    public class popUpPanel
    {
        public GameObject gameobject;
        public Text message;
    }
    [System.Serializable]
    public class PageObject
    {
        public Pages pageType;
        public Page pageObject;
    }

    public enum Pages
    {
        HomePage,
        MainPage,
        Multiplayer,
        Loadout,
        Settings,
        Store
        
    }

    public delegate void menuEvent();

    /// <summary>
    /// This list is filled in the inspector, copied into pages in ManagerAwake and then cleared, so
    /// read pages after Awake instead.
    /// </summary>
    public List<PageObject> allPlages;
    public List<popUpPanel> allPopUp;
    public Animator fadeAnimator;

    private Dictionary<Pages, Page> pages;

    private Page currentPage;


    private menuEvent acceptEvent;
    private menuEvent declineEvent;

    /// <summary>
    /// This is the index of the popup that Accept_PopUP and Decline_PopUP will hide.
    /// </summary>
    public int currPopUp;

    protected override void ManagerAwake()
    {
        pages = new Dictionary<Pages, Page>();
        for (int i = 0; i < allPlages.Count; i++)
        {
            // Dictionary.Add throws on a repeated key, so each Pages value may appear only once in
            // allPlages.
            pages.Add(allPlages[i].pageType, allPlages[i].pageObject);
            allPlages[i].pageObject.HardClose();
        }
        allPlages.Clear();

        closeAllPOPUP();
    }
    // Use this for initialization
    void Start()
    {
        // A successful early login opens MainPage when the user is logged in or playing as guest,
        // and HomePage otherwise.
        AuthManager.GetInstance().OnEarlyLogin_SUCCESS += () => OpenPage(AuthManager.loggedIn || AuthManager.isGuest ? Pages.MainPage : Pages.HomePage);
        AuthManager.GetInstance().OnOldVersion += () => OpenPopUp("A new version is available, please update the game");
        AuthManager.GetInstance().OnEarlyLogin_FAIL += OpenPopUp;
    }

    //Open Page
    public void OpenPage(Pages pageToOpen)
    {
        // Closing first lets the old page remove its event handlers before the new one subscribes.
        // If pageToOpen has no registered page, the method stops after the close.
        if (currentPage)
        {
            currentPage.Close();
        }

        if (pages.ContainsKey(pageToOpen))
        {
            Fade();
            pages[pageToOpen].Open();
            currentPage = pages[pageToOpen];
        }



    }

    // only for onClick() gui
    public void OpenPage(int pageToOpen)
    {
        // For UI onClick. For example, 1 opens MainPage.
        OpenPage((Pages)pageToOpen);
    }


    #region PopUP
    public void Fade()
    {
        fadeAnimator.Play("Quick Fade");
    }

    /// <summary>
    /// Controls the status popup at index 2. With show true it becomes the current popup and takes
    /// the message. With show false it is only hidden, and its text and currPopUp are left as they
    /// were.
    /// </summary>
    public void ShowPopUp(string message = "", bool show = true)
    {
        if (show)
        {
            currPopUp = 2;
            allPopUp[currPopUp].message.text = message;
        }

        allPopUp[2].gameobject.SetActive(show);
    }

    /// <summary>
    /// Opens a popup with error messages
    /// </summary>
    public void OpenPopUp(string message)
    {
        // Shows popup 0 with no new callbacks, so Accept only closes it. The status popup is
        // hidden so the message is not covered.
        if (allPopUp[2].gameobject.activeInHierarchy)
        {
            allPopUp[2].gameobject.SetActive(false);
        }

        currPopUp = 0;
        allPopUp[currPopUp].message.text = message;
        allPopUp[currPopUp].gameobject.SetActive(true);
        ShowPopUp(string.Empty, false);
    }

    /// <summary>
    /// This is the single-button variant. func runs when Accept_PopUP is pressed.
    /// </summary>
    public void OpenPopUp(string message,menuEvent func)
    {
        currPopUp = 0;
        allPopUp[currPopUp].message.text = message;
        allPopUp[currPopUp].gameobject.SetActive(true);
        acceptEvent = func;

        ShowPopUp(string.Empty, false);
    }

    /// <summary>
    /// The two-button popup at index 1 stores both callbacks.
    /// </summary>
    public void OpenPopUp(string message, menuEvent accept,menuEvent decline)
    {
        currPopUp = 1;
        allPopUp[currPopUp].message.text = message;
        allPopUp[currPopUp].gameobject.SetActive(true);
        acceptEvent = accept;
        declineEvent = decline;

        ShowPopUp(string.Empty, false);
       
    }

    /// <summary>
    /// Hides the current popup, runs the accept callback, then clears both callbacks so neither can
    /// run again from a later press.
    /// </summary>
    public void Accept_PopUP()
    {
        allPopUp[currPopUp].gameobject.SetActive(false);

        if (acceptEvent != null)
        {
            acceptEvent();
        }
        acceptEvent = null;
        declineEvent = null;
    }

    public void Decline_PopUP()
    {
        allPopUp[currPopUp].gameobject.SetActive(false);
        if (declineEvent != null)
        {
            declineEvent();
        }
        
        acceptEvent = null;
        declineEvent = null;
    }

    void closeAllPOPUP()
    {
        // Only popups 0 and 1 are hidden in the loop. ShowPopUp hides popup 2.
        for (int i = 0; i < 2; i++)
        {
            allPopUp[i].gameobject.SetActive(false);
        }
        ShowPopUp(string.Empty, false);

        acceptEvent = null;
        declineEvent = null;
    }
    #endregion

    #region Social Messaging
    /// <summary>
    /// Opens each social page in the system browser through Application.OpenURL.
    /// </summary>
    public void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/example_studio");
    }

    public void OpenFacebook()
    {
        Application.OpenURL("https://www.facebook.com/examplestudio/");
    }

    public void OpenYoutube()
    {
        Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
    }
    #endregion

}
