/*
 * One row of the room list. Show fills its labels from a room's name, player counts and its
 * GameMode and LevelName custom properties, and keeps the room so Join can request it by name.
 * Hide clears the stored room.
 */
using UnityEngine;
using UnityEngine.UI;
using OneShotMP;

public class RoomInfoEntity : MonoBehaviour {


    
    public Text roomNameText;
    public Text mapModeText;
    public Text playerCountText;
    public Text mapNameText;

    [Space(5)]
    public GameObject joinGO;
    public GameObject fullGO;


   

    private GameObject thisGO;
    private RoomInfo roomInfo;




    public void Hide()
    {
        roomInfo = null;
        gameObject.SetActive(false);
    }



    public void Show(RoomInfo _info)
    {
        roomNameText.text = _info.Name;
        playerCountText.text = _info.PlayerCount.ToString() + " / " + _info.MaxPlayers.ToString();
        // The GameMode property is read as a byte. Modes other than FFA and TDM show an empty
        // name.
        mapModeText.text = getModeName((byte)_info.CustomProperties["GameMode"]);
        mapNameText.text = (string)_info.CustomProperties["LevelName"];
        // Open rooms show the join control; closed rooms show the full marker.
        joinGO.SetActive(_info.IsOpen);
        fullGO.SetActive(!_info.IsOpen);
        roomInfo = _info;

        gameObject.SetActive(true);
    }

    public void Join()
    {
        PhotonNetworkManager.GetInstance().JoinMatch(roomInfo.Name);
    }

    public string getModeName(int i)
    {
        switch (i)
        {
            case (int)GameMode.FFA:
                return "Free for all";
            case (int)GameMode.TDM:
                return "TeamDeathmatch";
            default:
                return string.Empty;
        }
    }

}
