/*
 * A serializable request that carries only a RequestType. ClientSetup is the enum's first and only
 * value, so it equals 0, which is also the value any unset RequestType field holds.
 */
using System;

namespace NezBomber.Library
{
    public enum RequestType : int
    {
        ClientSetup
    }

    [Serializable]
    public class Request
    {
        private RequestType _type;

        public RequestType type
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

        public Request(RequestType _type)
        {
            this.type = _type;
        }
    }
}
