/*
 * Picks a random subset of brick coordinates and keeps X and Y in parallel lists at matching
 * indexes. The class is serializable, so the chosen layout can be serialized as one object.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
namespace NezBomber
{

    [Serializable]
    public class RandomDestructableList
    {
        private List<int> _destructableBricksX;
        private List<int> _destructableBricksY;

        public List<int> destructableBricksX
        {
            get
            {
                return _destructableBricksX;
            }
            set
            {
                _destructableBricksX = value;
            }
        }
        public List<int> destructableBricksY
        {
            get
            {
                return _destructableBricksY;
            }
            set
            {
                _destructableBricksY = value;
            }
        }
        /// <summary>
        /// Both inputs are read at the same index, so the Y list must hold at least as many entries
        /// as X. Next(0, 4) returns 0 to 3, so each index survives with odds of 1 in 4; for
        /// example, 40 input bricks keep about 10. Empty inputs give empty lists.
        /// </summary>
        public RandomDestructableList(List<int> _full_destructableListX, List<int> _full_destructableListY)
        {
            List<int> filteredDestructableBricksX = new List<int>();
            List<int> filteredDestructableBricksY = new List<int>();

            for (int i = 0; i < _full_destructableListX.Count; i++)
            {
                // Uses the shared static Random, so results follow that one generator's sequence.
                if (NezBomber.random.Next(0, 4) == 0)
                {
                    filteredDestructableBricksX.Add(_full_destructableListX[i]);
                    filteredDestructableBricksY.Add(_full_destructableListY[i]);
                }
            }

            destructableBricksX = filteredDestructableBricksX;
            destructableBricksY = filteredDestructableBricksY;
        }
    }

}
