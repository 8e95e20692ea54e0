/*
 * A serializable message that carries two int arrays, bricksToDraw and collectables. The
 * constructor stores the caller's array references rather than copies, so any change to either
 * array before serialization is sent as well. Null arrays pass through unchecked.
 */
using System;

namespace NezBomber.Library
{
    [Serializable]
    public class DrawBricks
    {
        private int[] _bricksToDraw;
        private int[] _collectables;

        public int[] bricksToDraw
        {
            get
            {
                return _bricksToDraw;
            }
            set
            {
                _bricksToDraw = value;
            }
        }
        public int[] collectables
        {
            get
            {
                return _collectables;
            }
            set
            {
                _collectables = value;
            }
        }

        public DrawBricks(int[] _bricksToDraw, int[] _collectables)
        {
            this.bricksToDraw = _bricksToDraw;
            this.collectables = _collectables;
        }
    }
}
