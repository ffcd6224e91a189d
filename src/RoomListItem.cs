using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.UI;

public class RoomListItem : MonoBehaviour
{
    public delegate void JoinRoomDelegate(MatchInfoSnapshot match);

    public Text roomNameText;

    private MatchInfoSnapshot match;
    private JoinRoomDelegate joinRoomCallback;

    public void Setup(MatchInfoSnapshot _match, JoinRoomDelegate _joinRoomCallback)
    {
        match = _match;
        joinRoomCallback = _joinRoomCallback;
        roomNameText.text = match.name + " (" + match.currentSize + "/" + match.maxSize + ")";
    }

    // Called by the item's button
    public void JoinRoom()
    {
        joinRoomCallback.Invoke(match);
    }
}
