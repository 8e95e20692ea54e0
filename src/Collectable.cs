/*
 * Holds one pickup on the map as an integer type code and a tile position given as a Point.
 */
using Microsoft.Xna.Framework;

namespace NezBomber
{
    public class Collectable
    {
        private int _type;
        private Point _position;

        public int type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        public Point position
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

        /// <summary>
        /// The parameters share the fields' names and shadow them, so the argument values reach the
        /// fields through the public properties.
        /// </summary>
        public Collectable(int _type, Point _position)
        {
            this.type = _type;
            this.position = _position;
        }
    }
}
