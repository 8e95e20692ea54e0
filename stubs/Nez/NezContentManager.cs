// Stand-in for the Nez engine (not the engine itself): loads the game's content straight from files, without MonoGame's content pipeline.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Nez.Tiled;

namespace Nez
{
    /// <summary>
    /// Texture2D from name.png, SoundEffect from name.wav, Song from name.ogg and TiledMap from name.tmx, under the content folder.
    /// </summary>
    public class NezContentManager : ContentManager
    {
        readonly Dictionary<string, object> _assets = new Dictionary<string, object>();

        public NezContentManager(IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
        {
        }

        public override T Load<T>(string assetName)
        {
            if (_assets.TryGetValue(assetName, out var asset))
                return (T)asset;

            var path = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName);
            if (typeof(T) == typeof(Texture2D))
                asset = Texture2D.FromFile(((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice, path + ".png");
            else if (typeof(T) == typeof(SoundEffect))
                asset = SoundEffect.FromFile(path + ".wav");
            else if (typeof(T) == typeof(Song))
                asset = Song.FromUri(assetName, new Uri(path + ".ogg", UriKind.Relative));
            else
                asset = new TiledMap(path + ".tmx");

            _assets[assetName] = asset;
            return (T)asset;
        }
    }
}
