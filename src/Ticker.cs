/*
 * Defines timed map entries that carry a countdown value, a position, a name and a frame counter.
 * Subclasses add no members, so a bomb, a burning tile or a particular collectable effect is told
 * apart by runtime type alone. NezBomber keeps these entries in its bombsTicking, burningTiles and
 * collectables lists, all typed as Ticker.
 */
using Microsoft.Xna.Framework;

namespace NezBomber
{
    public abstract class Ticker
    {
        private double _timer;
        /// <summary>
        /// A Vector2, unlike the tile Point used by Collectable.
        /// </summary>
        private Vector2 _position;
        private string _name;
        /// <summary>
        /// No constructor sets it, so it starts at 0.
        /// </summary>
        private uint _frame;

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
        public uint frame
        {
            get
            {
                return _frame;
            }
            set
            {
                _frame = value;
            }
        }
        public Ticker(string _name, double _timer, Vector2 _position)
        {
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }

    /// <summary>
    /// BombTicker and the collectable types have no access modifier and so are internal to the
    /// assembly, while Ticker and FireTicker are public.
    /// </summary>
    class BombTicker: Ticker
    {
        public BombTicker(string _name, double _timer, Vector2 _position): base(_name, _timer, _position)
        {
            // The base constructor has already stored all three values, so these assignments leave
            // the result as the base set it; each subclass below follows the same pattern.
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }

    /// <summary>
    /// Entry for a burning tile, matching the burningTiles list.
    /// </summary>
    public class FireTicker : Ticker
    {
        public FireTicker(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }

    /// <summary>
    /// Each collectable subclass names one effect by its type alone; the class holds no code for
    /// the effect.
    /// </summary>
    class CollectableMoreFire : Ticker
    {
        public CollectableMoreFire(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }

    class CollectableLessFire : Ticker
    {
        public CollectableLessFire(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }

    class CollectableMoreBombs : Ticker
    {
        public CollectableMoreBombs(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }
    class CollectableLessBombs : Ticker
    {
        public CollectableLessBombs(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }
    class CollectableMoreSpeed : Ticker
    {
        public CollectableMoreSpeed(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }
    class CollectableLessSpeed : Ticker
    {
        public CollectableLessSpeed(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }

    /// <summary>
    /// Like the other collectables, this type holds no code of its own and is identified only by
    /// its runtime type.
    /// </summary>
    class CollectableReset : Ticker
    {
        public CollectableReset(string _name, double _timer, Vector2 _position) : base(_name, _timer, _position)
        {
            this.timer = _timer;
            this.position = _position;
            this.name = _name;
        }
    }
}
