using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A NetworkBehaviour so Player can read isLocalPlayer from it.
/// </summary>
public class PlayerSetup : NetworkBehaviour
{
    // Use this for initialization
    void Start () {
		
	}
}
