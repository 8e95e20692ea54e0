/*
 * Shared enums: walk animation keys, map tile kinds, bomb states and a player's alive-or-dead
 * status.
 */
using Nez;
using Nez.Sprites;

using NezBomber.Library;

namespace NezBomber
{
    public enum Actor : int
    {
        WalkDown,
        WalkLeft,
        WalkUp,
        WalkRight
    }

    public enum Tile : int
    {
        Wall,
        Destructable,
        Empty,
        Bomb,
        Fire

    }

    public enum BombState : int
    {
        Ticking

    }

    public enum Status : int
    {
        Alive,
        Dead

    }


}
