/*
 * Collects the room entry components under roomHolder and fills them from a room array. Entries
 * are matched to rooms in child order, and any entries left over are hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchRoomInfo : MonoBehaviour {


    public List<RoomInfoEntity> allRoomList;
    public Transform roomHolder;

    bool hasInit;

    void Start()
    {
        GetAllRooms();
    }
    void GetAllRooms()
    {
        if (!hasInit)
        {
            allRoomList = new List<RoomInfoEntity>();
            for (int i = 0; i < roomHolder.childCount; i++)
            {
                RoomInfoEntity _room = roomHolder.GetChild(i).GetComponent<RoomInfoEntity>();
                allRoomList.Add(_room);
            }
        }
    }
    
    public void UpdateRoom(RoomInfo[] allRooms)
    {
        if (!hasInit)
            GetAllRooms();

        for (int i = 0; i < allRoomList.Count; i++)
        {
            // Rooms beyond the number of child entries are not shown. For example, 3 rooms with 5
            // entries shows 3 and hides 2.
            if (allRoomList.Count > i &&  i < allRooms.Length)
            {
                allRoomList[i].Show(allRooms[i]);
            }
            else
            {
                allRoomList[i].Hide();
            }
        }
    }
    
}
