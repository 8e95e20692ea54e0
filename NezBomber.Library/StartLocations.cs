/*
 * A serializable message that wraps one int array, spawns. The constructor keeps the caller's
 * array reference rather than a copy, and it accepts null.
 */
using System;

namespace NezBomber.Library
{
    [Serializable]
    public class StartLocations
    {
        private int[] _spawns;

        public int[] spawns
        {
            get
            {
                return _spawns;
            }
            set
            {
                _spawns = value;
            }
        }

        public StartLocations(int[] _spawns)
        {
            this.spawns = _spawns;
        }
    }
}
