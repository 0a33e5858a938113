/*
 * Serializable pair of grid points, a start and an end, set once through the constructor and
 * replaceable later through the properties.
 */
using Microsoft.Xna.Framework;
using System;

namespace NezBomber
{
    [Serializable]
    class PlayerPosition
    {
        Point _start;
        Point _end;

        public Point start
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
            }
        }

        public Point end
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
            }
        }

        /// <summary>
        /// The parameter names shadow the fields, so both assignments go through the properties.
        /// </summary>
        public PlayerPosition(Point _start, Point _end)
        {
            start = _start;
            end = _end;
        }
    }
}
