using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour of its own; the room list is filled by MatchRoomInfo.
/// </summary>
public class MatchListSubPage : MonoBehaviour
{



    



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
