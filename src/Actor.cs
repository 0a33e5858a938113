/*
 * Player slot numbers 1 to 4, and the four walking animation keys.
 */
namespace NezBomber
{
    public enum Player
    {
        Player1 = 1,
        Player2 = 2,
        Player3 = 3,
        Player4 = 4
    }

    public enum Actor
    {
        WalkDown,
        WalkLeft,
        WalkUp,
        WalkRight
    }
}
