/*
 * Runs the account screen of the menu, showing one of four panels (main, register, login, loading)
 * at a time and switching between them as authentication progresses. Open subscribes the page's
 * handlers to AuthManager events and Close removes them, so each Open must be paired with a Close,
 * or every handler would run once per extra subscription. Button handlers check the typed input
 * and call AuthManager. AuthManager's start, fail and load events then show the loading panel, an
 * error on the form, or finally the main page. The usedQuickLogin flag, set only by the guest
 * path, decides whether typed credentials are saved when loading finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePage : Page
{
    /// <summary>
    /// The int overload of OpenPanel casts straight to this enum, so button indices depend on this
    /// order: Main = 0, Register = 1, Login = 2, Loading = 3.
    /// </summary>
    public enum PanelType
    {
        Main,
        Register,
        Login,
        Loading
    }
    [Header("Panels")]
    public GameObject mainPanel;
    public GameObject registerPanel;
    public GameObject loginPanel;
    public GameObject loadingPanel;

    [Space(2)]
    [Header("Register")]
    public InputField reg_Username;
    public InputField reg_Password;
    public InputField reg_Email;
    public Text reg_ErrorMessage;

    [Space(2)]
    [Header("Login")]
    public InputField log_Username;
    public InputField log_Password;
    public Text log_ErrorMessage;

    [Header("Loading")]
    public Text loadingMessage;

    /// <summary>
    /// The panel now on screen. OpenPanel hides it before showing the next one, which keeps a
    /// single panel visible. It is null right after closeAllPanels.
    /// </summary>
    private GameObject currPanel;
    /// <summary>
    /// This is true only after PlayAsGuest. Register and Login reset it to false.
    /// </summary>
    private bool usedQuickLogin;
    public override void Open(int index = 0)
    {
        gameObject.SetActive(true);
        // Hides all four panels and clears currPanel, so Main is the only panel shown whatever
        // state an earlier visit left behind.
        closeAllPanels();
        OpenPanel(PanelType.Main,string.Empty);
        usedQuickLogin = false;
        // Each subscription here has a matching removal in Close. MainMenu.OpenPage closes the
        // current page before opening another one.
        AuthManager.GetInstance().onLoginStart += onLoginStart;
        AuthManager.GetInstance().onRegisterStart += onRegisterStart;
        AuthManager.GetInstance().onLoginFail += onLoginFail;
        AuthManager.GetInstance().onRegisterFail += onRegisterFail;
        AuthManager.GetInstance().onLoad += onLoad;
        AuthManager.GetInstance().onLoaded += onLoginedIn;
    }

    public override void Close()
    {
        AuthManager.GetInstance().onLoginStart -= onLoginStart;
        AuthManager.GetInstance().onRegisterStart -= onRegisterStart;
        AuthManager.GetInstance().onLoginFail -= onLoginFail;
        AuthManager.GetInstance().onRegisterFail -= onRegisterFail;
        AuthManager.GetInstance().onLoad -= onLoad;
        AuthManager.GetInstance().onLoaded -= onLoginedIn;
        gameObject.SetActive(false);

    }

    /// <summary>
    /// Hides the current panel, plays the menu fade, then shows the requested panel and writes
    /// Message into that panel's text. Main has no text field, so Message is ignored for it.
    /// </summary>
    void OpenPanel(PanelType pType, string Message = "")
    {
       
        if (currPanel)
        {
            currPanel.SetActive(false);
        }

        MainMenu.GetInstance().Fade();

        switch (pType)
        {
            case PanelType.Main: mainPanel.SetActive(true);currPanel = mainPanel;
                break;
            case PanelType.Register: registerPanel.SetActive(true); currPanel = registerPanel; reg_ErrorMessage.text = Message;
                break;
            case PanelType.Login: loginPanel.SetActive(true); currPanel = loginPanel; log_ErrorMessage.text = Message;
                break;
            case PanelType.Loading: loadingPanel.SetActive(true); currPanel = loadingPanel; loadingMessage.text = Message;
                break;
            default:
                break;
        }
    }

    void closeAllPanels()
    {
        mainPanel.SetActive(false);
        registerPanel.SetActive(false);
        loadingPanel.SetActive(false);
        loginPanel.SetActive(false);

        currPanel = null;
    }

    #region Assigned Events

    /// <summary>
    /// A failed login returns the user to the login form with AuthManager's error text shown there.
    /// </summary>
    public void onLoginFail(string error)
    {
        OpenPanel(PanelType.Login, error);
       
    }

    public void onRegisterFail(string error)
    {
        OpenPanel(PanelType.Register, error);
    }

    /// <summary>
    /// The three status handlers all reuse the Loading panel and only change its text.
    /// </summary>
    public void onLoad()
    {
        OpenPanel(PanelType.Loading, "Loading data...");
    }

    public void onLoginStart()
    {
        OpenPanel(PanelType.Loading, "loging in...");
    }

    public void onRegisterStart()
    {
        OpenPanel(PanelType.Loading, "Registering...");
    }

    /// <summary>
    /// Runs on AuthManager.onLoaded. For a non-guest session it saves the credentials typed in the
    /// login fields, then blanks every input field so they are not kept on the form. The page
    /// switch at the end makes MainMenu call Close, which removes these handlers.
    /// </summary>
    public void onLoginedIn()
    {
        if (!usedQuickLogin)
        {
            AuthManager.LocalUser user = new AuthManager.LocalUser();
            user.userName = log_Username.text;
            user.password = log_Password.text;
            // A registration or AuthManager.QuickLogin leaves the login fields empty: keep what is saved.
            if (user.userName != string.Empty)
                AuthManager.GetInstance().SaveLocalUser(user);

            log_Username.text = string.Empty;
            log_Password.text = string.Empty;

            reg_Username.text = string.Empty;
            reg_Password.text = string.Empty;
            reg_Email.text = string.Empty;
        }
        MainMenu.GetInstance().OpenPage(MainMenu.Pages.MainPage);
    }
    #endregion
    #region BUTTON_CLICK




    /// <summary>
    /// UI onClick can pass only an int. For example, 2 opens the Login panel with an empty error.
    /// </summary>
    public void OpenPanel(int panel)
    {
        OpenPanel((PanelType)panel,string.Empty);
    }


    /// <summary>
    /// Only the lengths are checked: username at least 3, password at least 4, email at least 6
    /// characters. The first failing check writes its message and returns without contacting
    /// AuthManager. For example, the username "ab" stops here even when the other fields are valid.
    /// </summary>
    public void Register()
    {
        usedQuickLogin = false;
        string username = reg_Username.text;
        string password = reg_Password.text;
      

        string email = reg_Email.text;

        if (username.Length < 3)
        {
            reg_ErrorMessage.text = "Username too short";
            Debug.Log("Username too short");
            return;
        }

        if (password.Length < 4)
        {
            reg_ErrorMessage.text = "Password too short";
            Debug.Log("Password too short");
            return;
        }

        if (email.Length < 6)
        {
            reg_ErrorMessage.text = "Enter a valid Email";
            Debug.Log("Enter a valid Email");
            return;
        }

        AuthManager.GetInstance().Register(username, password, email);
    }


    /// <summary>
    /// Nothing is checked locally. Errors come back through onLoginFail.
    /// </summary>
    public void Login()
    {
        usedQuickLogin = false;

        string username = log_Username.text;
        string password = log_Password.text;
        AuthManager.GetInstance().Login(username, password);
    }

    public void QuickLogin()
    {
        PlayAsGuest();
    }

    public void PlayAsGuest()
    {
        // The flag is set before the call, so it is already true whenever onLoaded arrives.
        usedQuickLogin = true;
        AuthManager.GetInstance().PlayAsGuest();
    }
    #endregion
}
