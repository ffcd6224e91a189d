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

}
