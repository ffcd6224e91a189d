/*
 * Hosts a matchmaking room: starts the matchmaker if needed, keeps the room name typed into the
 * UI, and creates the match on click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class HostGame : MonoBehaviour
{

    [SerializeField]
    private uint roomSize = 4;

    private string roomName;

    [SerializeField]
    private Canvas canvas;

    private NetworkManager networkManager;

    void Start ()
    {
        networkManager = NetworkManager.singleton;
        if(networkManager.matchMaker == null)
        {
            networkManager.StartMatchMaker();
        }
    }

    public void SetRoomName(string _name)
    {
        roomName = _name;
    }

    public void OnCreateRoomClick()
    {
        Debug.Log("Creating room " + roomName + " for " + roomSize + " players");
        // Advertised match with an empty password; NetworkManager.OnMatchCreate receives the
        // result.
        networkManager.matchMaker.CreateMatch(roomName, roomSize, true, "", "", "", 0, 0, networkManager.OnMatchCreate);
    }

}
