public enum PlayerState
{
    STANDING,
    WALKING,
    DUCKING,
    JUMPING
}
