/*
 * A serializable message that gives one client its own number together with a maxClients value.
 * The constructor stores both ints as given: neither is range-checked, and the two are not
 * compared with each other.
 */
using System;

namespace NezBomber.Library
{
    [Serializable]
    public class ClientSetup
    {
        private int _clientNumber;
        private int _maxClients;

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
        public int maxClients
        {
            get
            {
                return _maxClients;
            }
            set
            {
                _maxClients = value;
            }
        }

        public ClientSetup(int _clientNumber, int _maxClients)
        {
            this.clientNumber = _clientNumber;
            this.maxClients = _maxClients;
        }
    }
}
