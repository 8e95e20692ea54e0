/*
 * A serializable message that names a position and a client number, together with three int
 * values: bombs, moveSpeed and firePower. The class does not interpret these values. It only
 * carries them from the sender's constructor call to whoever reads the properties.
 */
using System;
using Microsoft.Xna.Framework;

namespace NezBomber.Library
{
    [Serializable]
    public class RemoveCollectable
    {
        private int _x;
        private int _y;
        private int _clientNumber;
        private int _bombs;
        private int _moveSpeed;
        private int _firePower;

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
        public int bombs
        {
            get
            {
                return _bombs;
            }
            set
            {
                _bombs = value;
            }
        }
        public int moveSpeed
        {
            get
            {
                return _moveSpeed;
            }
            set
            {
                _moveSpeed = value;
            }
        }
        public int firePower
        {
            get
            {
                return _firePower;
            }
            set
            {
                _firePower = value;
            }
        }

        /// <summary>
        /// The last three parameters are all ints, so passing them in another order still compiles
        /// and silently swaps the values. For example, new RemoveCollectable(new Point(2, 5), 0, 3,
        /// 1, 2) gives x 2, y 5, clientNumber 0, bombs 3, moveSpeed 1 and firePower 2.
        /// </summary>
        public RemoveCollectable(Point _position, int _clientNumber, int _bombs, int _moveSpeed, int _firePower)
        {
            this.x = _position.X;
            this.y = _position.Y;
            this.clientNumber = _clientNumber;
            this.bombs = _bombs;
            this.moveSpeed = _moveSpeed;
            this.firePower = _firePower;
        }
    }
}
