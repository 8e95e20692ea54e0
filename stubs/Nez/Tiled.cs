// Stand-in for the Nez engine (not the engine itself): Tiled maps (XML, CSV layer data) as NezBomber uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Nez.Tiled
{
    public class TiledMap
    {
        public readonly int width, height, tileWidth, tileHeight;
        readonly List<TiledTileLayer> _layers = new List<TiledTileLayer>();
        readonly List<TiledObjectGroup> _objectGroups = new List<TiledObjectGroup>();

        public IEnumerable<TiledTileLayer> layers => _layers;

        public TiledMap(string path)
        {
            var map = XDocument.Load(path).Root;
            width = (int)map.Attribute("width");
            height = (int)map.Attribute("height");
            tileWidth = (int)map.Attribute("tilewidth");
            tileHeight = (int)map.Attribute("tileheight");

            foreach (var layer in map.Elements("layer"))
            {
                var tiles = layer.Element("data").Value.Split(',', StringSplitOptions.TrimEntries).Select(int.Parse).ToArray();
                _layers.Add(new TiledTileLayer(this, (string)layer.Attribute("name"), tiles));
            }
            foreach (var group in map.Elements("objectgroup"))
            {
                var objects = group.Elements("object").Select(o => new TiledObject((string)o.Attribute("name"), (int)(float)o.Attribute("x"), (int)(float)o.Attribute("y")));
                _objectGroups.Add(new TiledObjectGroup((string)group.Attribute("name"), objects.ToArray()));
            }
        }

        public T getLayer<T>(string name) where T : TiledTileLayer
        {
            return (T)_layers.Find(l => l.name == name);
        }

        public TiledObjectGroup getObjectGroup(string name)
        {
            return _objectGroups.Find(g => g.name == name);
        }

        public Point worldToTilePosition(Vector2 pos, bool clampToTilemapBounds = true)
        {
            var x = (int)Math.Floor(pos.X / tileWidth);
            var y = (int)Math.Floor(pos.Y / tileHeight);
            if (!clampToTilemapBounds)
                return new Point(x, y);
            return new Point(MathHelper.Clamp(x, 0, width - 1), MathHelper.Clamp(y, 0, height - 1));
        }
    }

    public class TiledTile
    {
    }

    public class TiledTileLayer
    {
        public readonly TiledMap tiledMap;
        public readonly string name;
        readonly int[] _tiles;

        public TiledTileLayer(TiledMap tiledMap, string name, int[] tiles)
        {
            this.tiledMap = tiledMap;
            this.name = name;
            _tiles = tiles;
        }

        /// <summary>
        /// The tile at x, y, or null where the layer is empty.
        /// </summary>
        public TiledTile getTile(int x, int y)
        {
            // In this stub each call makes a fresh, empty TiledTile, so callers can only test for
            // null. Nez instead returns the tile stored in the layer, with its id and tileset.
            return _tiles[y * tiledMap.width + x] == 0 ? null : new TiledTile();
        }
    }

    public class TiledObjectGroup
    {
        public readonly string name;
        public readonly TiledObject[] objects;

        public TiledObjectGroup(string name, TiledObject[] objects)
        {
            this.name = name;
            this.objects = objects;
        }

        public TiledObject objectWithName(string name)
        {
            return objects.FirstOrDefault(o => o.name == name);
        }
    }

    public class TiledObject
    {
        public readonly string name;
        public readonly int x, y;

        /// <summary>
        /// The object's top-left corner in pixels.
        /// </summary>
        public Vector2 position => new Vector2(x, y);

        public TiledObject(string name, int x, int y)
        {
            this.name = name;
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Draws each tile of the map's tile layers as a plain block; the game queries no colliders.
    /// </summary>
    public class TiledMapComponent : RenderableComponent
    {
        readonly TiledMap _tiledMap;

        public TiledMapComponent(TiledMap tiledMap, string collisionLayerName = null, bool shouldCreateColliders = true)
        {
            // In this stub collisionLayerName and shouldCreateColliders are ignored. Nez builds
            // colliders from the named layer when one is given and shouldCreateColliders is true.
            _tiledMap = tiledMap;
        }

        public override void render(Graphics graphics, Camera camera)
        {
            foreach (var layer in _tiledMap.layers)
            {
                for (var y = 0; y < _tiledMap.height; y++)
                {
                    for (var x = 0; x < _tiledMap.width; x++)
                    {
                        // In this stub each non-empty tile becomes a grey square one tileWidth
                        // wide, so non-square tiles are drawn as squares. Nez instead draws each
                        // tile's image from its tileset.
                        if (layer.getTile(x, y) != null)
                            graphics.batcher.drawPixel(transform.position.X + (x + 0.5f) * _tiledMap.tileWidth, transform.position.Y + (y + 0.5f) * _tiledMap.tileHeight, Color.DimGray, _tiledMap.tileWidth);
                    }
                }
            }
        }
    }
}
