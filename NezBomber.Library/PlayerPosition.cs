/*
 * A serializable message that holds a start point and an end point, each split into int x and y
 * fields, together with a client number. Every setter simply overwrites its field, so a receiver
 * sees exactly the values passed to the constructor or set afterwards.
 */
using System;
using Microsoft.Xna.Framework;

namespace NezBomber.Library
{
    [Serializable]
    public class PlayerPosition
    {
        private int _startX;
        private int _startY;
        private int _endX;
        private int _endY;
        private int _clientNumber;

        public int startX
        {
            get
            {
                return _startX;
            }
            set
            {
                _startX = value;
            }
        }
        public int startY
        {
            get
            {
                return _startY;
            }
            set
            {
                _startY = value;
            }
        }
        public int endX
        {
            get
            {
                return _endX;
            }
            set
            {
                _endX = value;
            }
        }
        public int endY
        {
            get
            {
                return _endY;
            }
            set
            {
                _endY = value;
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
        /// For example, new PlayerPosition(new Point(3, 4), new Point(3, 5), 1) gives startX 3,
        /// startY 4, endX 3, endY 5 and clientNumber 1. The Points themselves are not kept, so a
        /// receiver rebuilds them from these fields.
        /// </summary>
        public PlayerPosition(Point _start, Point _end, int _clientNumber)
        {
            this.startX = _start.X;
            this.startY = _start.Y;
            this.endX = _end.X;
            this.endY = _end.Y;
            this.clientNumber = _clientNumber;
        }
    }
}
