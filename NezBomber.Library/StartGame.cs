/*
 * An empty serializable message: only its type is sent, with no data.
 */
using System;

namespace NezBomber.Library
{
    [Serializable]
    public class StartGame
    {
    }
}
