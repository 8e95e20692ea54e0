/*
 * A serializable bomb message that stores the bomb's position as two separate ints, plus a client
 * number. It sits in the same assembly as MessageBinder, so that binder can resolve its type name
 * when a message is read back.
 */
using System;
using Microsoft.Xna.Framework;

namespace NezBomber.Library
{
    [Serializable]
    public class Bomb
    {
        private int _x;
        private int _y;
        private int _clientNumber;

        public int x
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }
        public int y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }
        public int clientNumber
        {
            get
            {
                return _clientNumber;
            }
            set
            {
                _clientNumber = value;
            }
        }

        /// <summary>
        /// Only X and Y of the Point are copied. For example, new Bomb(new Point(4, 7), 2) gives x
        /// 4, y 7 and clientNumber 2, and a receiver rebuilds the Point from x and y.
        /// </summary>
        public Bomb(Point _position, int _clientNumber)
        {
            this.x = _position.X;
            this.y = _position.Y;
            this.clientNumber = _clientNumber;
        }
    }
}
