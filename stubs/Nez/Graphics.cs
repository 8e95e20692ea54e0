// Stand-in for the Nez engine (not the engine itself): the drawing helpers NezBomber calls, on MonoGame's SpriteBatch.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.BitmapFonts;

namespace Nez
{
    public class Graphics
    {
        public static Graphics instance;
        public readonly Batcher batcher;
        public readonly BitmapFont bitmapFont = new BitmapFont();

        public Graphics(Batcher batcher)
        {
            this.batcher = batcher;
        }
    }

    public class Batcher : SpriteBatch
    {
        readonly Texture2D _pixelTexture;

        public Batcher(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        {
            _pixelTexture = new Texture2D(graphicsDevice, 1, 1);
            _pixelTexture.SetData(new[] { Color.White });
        }

        /// <summary>
        /// A filled square of size pixels centred on x, y.
        /// </summary>
        public void drawPixel(float x, float y, Color color, int size = 1)
        {
            Draw(_pixelTexture, new Vector2(x - size * 0.5f, y - size * 0.5f), null, color, 0, Vector2.Zero, size, SpriteEffects.None, 0);
        }
    }
}

namespace Nez.BitmapFonts
{
    /// <summary>
    /// Holds no glyphs: nothing that the game runs draws text.
    /// </summary>
    public class BitmapFont
    {
    }
}
