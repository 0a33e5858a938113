namespace NezBomber
{
    public enum Tile // ensure ID's match "Tiled" tile sheet
    {
        /// <summary>
        /// Explicit values keep the IDs fixed even if members are reordered.
        /// </summary>
        Wall = 0,
        Destructable = 1,
        Empty = 2,
        Bomb = 3,
        Fire = 4
    }
}
