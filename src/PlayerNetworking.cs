/*
 * Relays level changes between players. Init stores the client and world, starts listening when on
 * the server, and registers the new-level handler. SendNewLevelMessage broadcasts a level ID, and
 * OnServerNewLevelMessage sets the world to it.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;

public class PlayerNetworking : NetworkBehaviour
{
    /// <summary>
    /// Custom message ID shared by sender and handler.
    /// </summary>
    private const short MsgNewLevel = 1002;

    private NetworkClient networkClient;
    private World world;

    public void Init(NetworkClient networkClient, World world)
    {
        this.networkClient = networkClient;
        this.world = world;

        if (isServer)
        {
            MatchInfo matchInfo = NetworkManager.singleton.matchInfo;
            // Listens on port 9000 for the match, then starts the server with the same match info.
            NetworkServer.Listen(matchInfo, 9000);
            NetworkManager.singleton.StartServer(matchInfo);
        }

        networkClient.RegisterHandler(MsgNewLevel, OnServerNewLevelMessage);
    }

    public bool IsConnected()
    {
        return networkClient != null;
    }

    public void SendNewLevelMessage(int level)
    {
        // Does nothing until Init has stored a client.
        if (!IsConnected())
            return;

        IntegerMessage integerMessage = new IntegerMessage(level);
        NetworkServer.SendToAll(MsgNewLevel, integerMessage);
    }

    public void OnServerNewLevelMessage(NetworkMessage networkMessage)
    {
        Debug.Log("gotcha!");
        IntegerMessage integerMessage = networkMessage.ReadMessage<IntegerMessage>();
        
        world.SetLevel(integerMessage.value);
    }
}
