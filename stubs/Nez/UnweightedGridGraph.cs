// Stand-in for the Nez engine (not the engine itself): the grid search that NezBomber's pathfinding calls.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez.Tiled;

namespace Nez.AI.Pathfinding
{
    /// <summary>
    /// A 4-way grid over a tiled map in which the layer's tiles and the blocked points can't be entered.
    /// </summary>
    public class UnweightedGridGraph
    {
        static readonly Point[] _directions = { new Point(1, 0), new Point(0, -1), new Point(-1, 0), new Point(0, 1) };
        readonly int _width, _height;
        readonly HashSet<Point> _walls;

        public UnweightedGridGraph(TiledMap tiledMap, TiledTileLayer tiledLayer, List<Point> blocked)
        {
            _width = tiledMap.width;
            _height = tiledMap.height;
            _walls = new HashSet<Point>(blocked);
            for (var y = 0; y < _height; y++)
            {
                for (var x = 0; x < _width; x++)
                {
                    if (tiledLayer.getTile(x, y) != null)
                        _walls.Add(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// A shortest path by breadth-first search, start and goal included, or null when the goal can't be reached.
        /// </summary>
        public List<Point> search(Point start, Point goal)
        {
            var cameFrom = new Dictionary<Point, Point> { { start, start } };
            var frontier = new Queue<Point>();
            frontier.Enqueue(start);
            while (frontier.Count > 0)
            {
                var current = frontier.Dequeue();
                if (current == goal)
                {
                    var path = new List<Point> { goal };
                    while (current != start)
                    {
                        current = cameFrom[current];
                        path.Insert(0, current);
                    }
                    return path;
                }

                foreach (var direction in _directions)
                {
                    var next = current + direction;
                    if (next.X >= 0 && next.Y >= 0 && next.X < _width && next.Y < _height && !_walls.Contains(next) && !cameFrom.ContainsKey(next))
                    {
                        cameFrom[next] = current;
                        frontier.Enqueue(next);
                    }
                }
            }
            return null;
        }
    }
}
