/*
 * Lists matchmaking rooms and joins one. Start ensures a matchmaker exists and requests a page of
 * matches. OnMatchList builds one prefab item per match under roomListParent and keeps them in
 * roomList, so each refresh or join can destroy them. Each item gets JoinRoom as its callback,
 * which clears the list and joins through NetworkManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.UI;

public class JoinGame : MonoBehaviour {

    private NetworkManager networkManager;

    [SerializeField]
    private Text status;

    [SerializeField]
    private GameObject roomListObjectPrefab;

    [SerializeField]
    private Transform roomListParent;

    /// <summary>
    /// Holds every spawned item, with or without RoomListItem, so ClearRoomList can destroy all of
    /// them.
    /// </summary>
    private List<GameObject> roomList = new List<GameObject>();

    // Use this for initialization
    void Start () {
        networkManager = NetworkManager.singleton;
        if (networkManager.matchMaker == null)
        {
            networkManager.StartMatchMaker();
        }

        RefreshRoomList();
        
    }

    public void RefreshRoomList()
    {
        ClearRoomList();
        Debug.Log(networkManager);
        // Requests the first page, up to 20 rooms, with no name filter and private matches
        // included; results arrive later in OnMatchList.
        networkManager.matchMaker.ListMatches(0, 20, string.Empty, false, 0, 0, OnMatchList);
        status.text = "Loading...";
    }

    public void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
    {
        status.text = string.Empty;

        // Only a null list counts as failure here; the success flag isn't read.
        if (matchList == null)
        {
            status.text = "Couldn't get room list.";
            return;
        }


        foreach(MatchInfoSnapshot match in matchList)
        {
            GameObject _roomListItemGO = Instantiate(roomListObjectPrefab);
            _roomListItemGO.transform.SetParent(roomListParent);

            RoomListItem _roomListItem = _roomListItemGO.GetComponent<RoomListItem>();
            if (_roomListItem != null)
            {
                _roomListItem.Setup(match, JoinRoom);
            }

            roomList.Add(_roomListItemGO);
        }

        // An empty but non-null result, e.g. no rooms hosted, leaves this message.
        if(roomList.Count == 0)
        {
            status.text = "No rooms available...";

        }
    }

    private void ClearRoomList()
    {
        for(int i = 0; i < roomList.Count; i++)
        {
            Destroy(roomList[i]);
        }
        // Destroy takes effect at frame end, but the list is emptied now so later clears don't
        // revisit these objects.
        roomList.Clear();
    }

    public void JoinRoom(MatchInfoSnapshot _match)
    {
        Debug.Log("Joining " + _match.name);
        ClearRoomList();
        status.text = "Joining...";
        networkManager.matchMaker.JoinMatch(_match.networkId, "", "", "", 0, 0, networkManager.OnMatchJoined);
    }

}
