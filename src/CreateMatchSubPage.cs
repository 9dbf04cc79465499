/*
 * Reads the create-match form and asks the network manager to create a room from it.
 * RandomizeRoomName can prefill the name with the user's name and a random suffix.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateMatchSubPage : MonoBehaviour {

    public InputField roomName;
    public Dropdown Mode;
    public Dropdown MaxPlayer;

    private bool hasRandomizedName;


    public void RandomizeRoomName()
    {
        if (hasRandomizedName) return;

        // Unity's integer Random.Range excludes its upper bound, so the suffix runs from 1000 to
        // 9998.
        roomName.text = Manager<UserManager>.GetInstance().UserName+ "'s Room" + Random.Range(1000, 9999).ToString();
    }


    public void CreateMatch()
    {
        string _roomName = roomName.text;
        int _modeIndex = Mode.value;
        int _maxPlayers = getMaxPlayer(MaxPlayer.value);

        PhotonNetworkManager.GetInstance().CreateRoom(_modeIndex, _maxPlayers, _roomName, "m");
    }

    
    /// <summary>
    /// Maps the dropdown index to a player cap: 0 gives 4, 1 gives 6, 2 gives 8, 3 gives 10, and
    /// any other index gives 8.
    /// </summary>
    private int getMaxPlayer(int _index)
    {
        switch (_index)
        {
            case 0:
                return 4;
            case 1:
                return 6;
            case 2:
                return 8;
            case 3:
                return 10;
            default:
                return 8;
        }
    }
}
