/*
 * Serializable brick layout message: the constructor fills 260 entries, each 1 with a one-in-four
 * chance and otherwise 0, drawing from one Random shared by every instance.
 */
using System;
using System.Collections.Generic;

namespace NezBomber.Server
{
    [Serializable]
    public class DrawBricks
    {
        List<int> _bricksToDraw = new List<int>();
        public List<int> bricksToDraw { get => _bricksToDraw; set => _bricksToDraw = value; }
        public static System.Random random = new System.Random();

        public DrawBricks()
        {
            for (int i = 0; i < 260; i++)
            {
                // Next(0, 4) returns 0 to 3, so only a 1 marks a brick.
                int randomize = random.Next(0, 4);
                if (randomize == 1)
                    bricksToDraw.Add(1);
                else
                    bricksToDraw.Add(0);
            }
        }
    }
}
