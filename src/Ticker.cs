/*
 * Defines timed entries that each hold a countdown value, a world position and a name. The
 * subclasses add no members and differ only by type, so a bomb, a burning tile and each
 * collectable kind can be told apart by class alone. Instances fit the static Ticker lists on the
 * game class.
 */
using Microsoft.Xna.Framework;

namespace NezBomber
{
    /// <summary>
    /// Abstract, so only the typed subclasses can be created; all state lives here.
    /// </summary>
    public abstract class Ticker
    {
        private double _timer;
        private Vector2 _position;
        private string _name;

        /// <summary>
        /// Plain get and set with no range check, so nothing stops the value going below zero.
        /// </summary>
        public double timer
        {
            get
            {
                return _timer;
            }
            set
            {
                _timer = value;
            }
        }
        public Vector2 position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Stores all three values through the properties; each subclass calls this constructor
        /// first.
        /// </summary>
        public Ticker(string _name, double _timer, Vector2 _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }

    /// <summary>
    /// Each subclass constructor sets the same three values as the base constructor, so every
    /// subclass ends in the same state for the same arguments.
    /// </summary>
    class BombTicker : Ticker
    {
        public BombTicker(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }

    /// <summary>
    /// Public like Ticker, while the other subclasses are internal.
    /// </summary>
    public class FireTicker : Ticker
    {
        public FireTicker(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }

    /// <summary>
    /// The collectable kinds come in more and less pairs for fire, bombs and speed, plus one reset
    /// kind.
    /// </summary>
    class CollectableMoreFire : Ticker
    {
        public CollectableMoreFire(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }

    class CollectableLessFire : Ticker
    {
        public CollectableLessFire(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }

    class CollectableMoreBombs : Ticker
    {
        public CollectableMoreBombs(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }

    class CollectableLessBombs : Ticker
    {
        public CollectableLessBombs(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }

    class CollectableMoreSpeed : Ticker
    {
        public CollectableMoreSpeed(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }

    class CollectableLessSpeed : Ticker
    {
        public CollectableLessSpeed(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }

    /// <summary>
    /// Adds nothing to Ticker; its type alone marks it.
    /// </summary>
    class CollectableReset : Ticker
    {
        public CollectableReset(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            timer = _timer;
            position = _position;
            name = _name;
        }
    }
}
