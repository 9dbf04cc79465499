/*
 * Multiplayer menu that switches between four child panels: region choice, menu, match creation
 * and match list. While open, it listens to the network manager's message event, moving to the
 * menu on a successful connection and back to region choice on failure. Buttons forward region,
 * join and disconnect actions to the network manager, and opening the match list refreshes the
 * rooms.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerPage : Page {

    public enum subPages { Region, Menu, CreateMatch, MatchList}

    public GameObject[] allSubPages;
    public CreateMatchSubPage matchSubpage;
    public MatchRoomInfo matchRoomInfo;
    
    /// <summary>
    /// -1 means no panel is active, and SetSubPage skips hiding in that case.
    /// </summary>
    private int currentSubPage = -1;


    public override void Open(int index = 0)
    {
        currentSubPage = -1;
        SetSubPage(subPages.Region);
        PhotonNetworkManager.messageEvent += OnPageEvent;
       
        matchSubpage.RandomizeRoomName();
        gameObject.SetActive(true);
    }
    public override void Close()
    {
        PhotonNetworkManager.messageEvent -= OnPageEvent;
 
        // Relies on a panel being active, which Open ensures by setting Region.
        allSubPages[currentSubPage].SetActive(false);
        currentSubPage = -1;
        gameObject.SetActive(false);
    }


    public override void OnPageEvent(int eventType)
    {
        switch ((PhotonNetworkManager.MessageEvent)eventType)
        {
            case PhotonNetworkManager.MessageEvent.ConnectionFail:
                SetSubPage(subPages.Region);
                break;
            case PhotonNetworkManager.MessageEvent.ConnectSucess:
                SetSubPage(subPages.Menu);
                break;
            default:
                break;
        }

        base.OnPageEvent(eventType);
    }

    private void OnDestroy()
    {
        // Unsubscribes again if the object is destroyed while still open.
        PhotonNetworkManager.messageEvent -= OnPageEvent;
    }

    private void SetSubPage(subPages sub)
    {
        if (currentSubPage > -1)
        {
            allSubPages[currentSubPage].SetActive(false);
        }
        Manager<MainMenu>.GetInstance().Fade();
        // The enum value doubles as an index into allSubPages, so the array order must be Region,
        // Menu, CreateMatch, MatchList.
        currentSubPage = (int)sub;
        allSubPages[currentSubPage].SetActive(true);
        if(sub == subPages.MatchList) Refresh();
    }

    public void SelectRegion(int region)
    {
        CloudRegionCode _region = PhotonNetworkManager.GetInstance().getRegionCode(region);
        PhotonNetworkManager.GetInstance().Connect(_region);
    }

    public void ClosePage()
    {
        PhotonNetworkManager.GetInstance().Disconnect();
        Manager<MainMenu>.GetInstance().OpenPage(MainMenu.Pages.MainPage);
    }

    public void OpenSubpage(int sub)
    {
        SetSubPage((subPages)sub);
    }

    public void JoinRandomMatch(int mode)
    {
        PhotonNetworkManager.GetInstance().JoinMatch(mode);
    }

    public void Refresh()
    {
        RoomInfo[] _allRooms = PhotonNetwork.GetRoomList();
        matchRoomInfo.UpdateRoom(_allRooms);
    }

}
