/*
 * Registers four walk animations on an actor sprite, each built from the first four frames of a
 * frame list and played at 15 fps; the object keeps no state, so its work is done once the
 * constructor returns.
 */
using System.Collections.Generic;
using Nez.Sprites;
using Nez.Textures;

namespace NezBomber
{
    public class LoadActorAnimations
    {
        /// <summary>
        /// Each list needs at least four entries or the indexing throws, and entries after index 3
        /// are ignored.
        /// </summary>
        public LoadActorAnimations(Sprite<Actor> _actor, List<Subtexture> _down_Subtextures, List<Subtexture> _up_Subtextures, List<Subtexture> _side_Subtextures)
        {
            _actor.addAnimation(Actor.WalkDown, new SpriteAnimation(new List<Subtexture>
            {
                _down_Subtextures[0], _down_Subtextures[1], _down_Subtextures[2], _down_Subtextures[3]
            }).setFps(15));

            _actor.addAnimation(Actor.WalkUp, new SpriteAnimation(new List<Subtexture>
            {
                _up_Subtextures[0], _up_Subtextures[1], _up_Subtextures[2], _up_Subtextures[3]
            }).setFps(15));

            // WalkLeft and WalkRight share the side frames; PathfindOpponent sets flipX true for
            // right and false for left to mirror them.
            _actor.addAnimation(Actor.WalkLeft, new SpriteAnimation(new List<Subtexture>
            {
                _side_Subtextures[0], _side_Subtextures[1], _side_Subtextures[2], _side_Subtextures[3]
            }).setFps(15));

            _actor.addAnimation(Actor.WalkRight, new SpriteAnimation(new List<Subtexture>
            {
                _side_Subtextures[0], _side_Subtextures[1], _side_Subtextures[2], _side_Subtextures[3]
            }).setFps(15));
        }
    }
}
