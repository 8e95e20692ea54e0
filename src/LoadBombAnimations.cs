/*
 * Adds the bomb's Ticking animation from six frames at 1 fps, so one pass through the frames spans
 * six seconds.
 */
using System.Collections.Generic;
using Nez.Sprites;
using Nez.Textures;

namespace NezBomber
{
    public class LoadBombAnimations
    {
        /// <summary>
        /// The list must hold at least six frames.
        /// </summary>
        public LoadBombAnimations(Sprite<BombState> _bomb_Animation, List<Subtexture> _bomb_SubTextures)
        {
            _bomb_Animation.addAnimation(BombState.Ticking, new SpriteAnimation(new List<Subtexture>
            {
                _bomb_SubTextures[0], _bomb_SubTextures[1], _bomb_SubTextures[2], _bomb_SubTextures[3], _bomb_SubTextures[4], _bomb_SubTextures[5]
            }).setFps(1));
        }
    }
}
