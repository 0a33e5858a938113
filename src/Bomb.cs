/*
 * Bomb states; only one, Ticking, is defined.
 */
namespace NezBomber
{
    public enum Bomb
    {
        Ticking
    }
}
