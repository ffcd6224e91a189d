// Stand-in for Unity's networking and matchmaking service, not Unity's: only what the game calls. Rooms live in
// persistentDataPath/rooms.json, so a second run lists and joins them; all players of a run live in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}

namespace UnityEngine.Networking.Match
{
    public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

    public class MatchInfo
    {
        public NetworkID networkId;
        public int nodeId; // this machine's place in the room, from 0
    }

    public class MatchInfoSnapshot
    {
        public string name;
        public int maxSize, currentSize;
        public NetworkID networkId;
    }

    public class NetworkMatch : MonoBehaviour
    {
        static string file => Application.persistentDataPath + "/rooms.json";
        static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        static List<MatchInfoSnapshot> Read() => File.Exists(file) ? JsonSerializer.Deserialize<List<MatchInfoSnapshot>>(File.ReadAllText(file), options) : new List<MatchInfoSnapshot>();

        static void Write(List<MatchInfoSnapshot> rooms) => File.WriteAllText(file, JsonSerializer.Serialize(rooms, options));

        List<Action> replies = new List<Action>();

        // The service answers on a later frame, as Unity's does.
        void Update()
        {
            var now = replies.ToList();
            replies.Clear();
            now.ForEach(reply => reply());
        }

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            replies.Add(() =>
            {
                List<MatchInfoSnapshot> rooms;
                try
                {
                    rooms = Read();
                }
                catch (Exception e)
                {
                    callback(false, e.Message, null);
                    return;
                }
                callback(true, "", rooms);
            });
        }

        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            replies.Add(() =>
            {
                var rooms = Read();
                var room = new MatchInfoSnapshot { name = matchName, maxSize = (int)matchSize, currentSize = 1, networkId = (NetworkID)(rooms.Select(r => (ulong)r.networkId).DefaultIfEmpty().Max() + 1) };
                rooms.Add(room);
                Write(rooms);
                callback(true, "", new MatchInfo { networkId = room.networkId });
            });
        }

        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            replies.Add(() =>
            {
                var rooms = Read();
                var room = rooms.FirstOrDefault(r => r.networkId == netId);
                if (room == null || room.currentSize >= room.maxSize)
                {
                    callback(false, "The room is full or gone.", null);
                    return;
                }
                room.currentSize++;
                Write(rooms);
                callback(true, "", new MatchInfo { networkId = netId, nodeId = room.currentSize - 1 });
            });
        }
    }
}

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class MessageBase { }

    public class NetworkMessage
    {
        public short msgType;
        internal MessageBase message;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() => (TMsg)message;
    }

    // A message sent to all reaches the handler that a client of this process registered for its type.
    public class NetworkClient
    {
        internal static Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;
    }

    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public uint Value { get; }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer, isServer;
    }

    public static class NetworkServer
    {
        public static bool Listen(MatchInfo matchInfo, int listenPort) => true;

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            if (NetworkClient.handlers.TryGetValue(msgType, out var handler)) handler(new NetworkMessage { msgType = msgType, message = msg });
            return true;
        }
    }

    // Lives on across scene loads; a room created or joined loads onlineScene, where the host's part spawns the player.
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string onlineScene;
        public NetworkMatch matchMaker;
        public MatchInfo matchInfo;
        public NetworkClient client;

        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(this);
        }

        public void StartMatchMaker() => matchMaker = gameObject.AddComponent<NetworkMatch>();

        public bool StartServer(MatchInfo info) => true;

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo) => OnMatchJoined(success, extendedInfo, matchInfo);

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (!success)
            {
                Debug.Log(extendedInfo);
                return;
            }
            this.matchInfo = matchInfo;
            client = new NetworkClient();
            SceneManager.LoadScene(onlineScene);
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class IntegerMessage : MessageBase
    {
        public int value;

        public IntegerMessage() { }

        public IntegerMessage(int v)
        {
            value = v;
        }
    }
}
