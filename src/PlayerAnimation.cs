/*
 * Per-colour sprite set and walking controller that Player picks by colour index.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    public Sprite spriteStanding;
    public Sprite spriteJumping;
    public Sprite spriteDucking;

    public RuntimeAnimatorController controllerWalking;
}
