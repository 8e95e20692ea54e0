/*
 * Tests the live NezBomber client through one shared GameFixture, so every test acts on the same
 * running game, server and opponent connection (player 0). Apart from the checkTimers test, each
 * test first calls settle to clear bombs, fire and collectables and to revive the local player.
 * Each then drives the game with clicks and runs of frames, sends the opponent's messages, and
 * checks the game's static lists, its tagged entities and the messages the fixture received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using NezBomber.Library;
using Xunit;
using static NezBomber.Tests.GameFixture;

namespace NezBomber.Tests
{
    public class GameTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture game;
        /// <summary>
        /// The player this client controls, index me (1), because the fixture joins the server
        /// first as player 0.
        /// </summary>
        private static Player local => NezBomber.players[me];

        public GameTests(GameFixture _game)
        {
            game = _game;
        }

        [Fact]
        public void checkTimersHandsBackTheEntityOfAnExpiredTickerAndDropsIt()
        {
            // The second ticker's 0.01 s is shorter than the one 1/60 s frame (about 0.017 s) set
            // below. The assertions expect back the entity that has the expired ticker's name.
            var running = new FireTicker("FireTile1", 10, Vector2.Zero);
            var expired = new FireTicker("FireTile2", 0.01, Vector2.Zero);
            var timers = new List<Ticker> { running, expired };
            var entities = new List<Entity> { new Entity("FireTile1", null), new Entity("FireTile2", null) };
            Time.deltaTime = 1 / 60f;
            Time.frameCount++;

            // The first call hands back the expired ticker's entity and leaves only the running
            // ticker in the list; the second call finds nothing expired and gives null.
            Assert.Same(entities[1], Level1.checkTimers(timers, entities));
            Assert.Equal(new[] { running }, timers);
            Assert.Null(Level1.checkTimers(timers, entities));
        }

        [Fact]
        public void aLeftClickWalksThePathAndSendsTheMove_butNotIntoAWallOrABrick()
        {
            game.settle();
            var start = tileOf(me);
            // freeNextTo takes the first neighbour, in the order right, left, down, up, that is
            // neither wall nor brick, so the walk is a single step.
            var target = freeNextTo(start);
            game.click(target);
            game.frames(1.5);

            Assert.Equal(target, tileOf(me));
            // Maps the step from start to target to its walk animation, e.g. target - start = (0,
            // -1) expects WalkUp.
            var expectedWalk = new Dictionary<Point, Actor> { { new Point(1, 0), Actor.WalkRight }, { new Point(-1, 0), Actor.WalkLeft }, { new Point(0, 1), Actor.WalkDown }, { new Point(0, -1), Actor.WalkUp } };
            Assert.Equal(expectedWalk[target - start], local.walkDir);
            // The move reaches the fixture through the server on another thread, so this waits up
            // to 10 s for the reader to have collected it.
            until(() => game.hasReceived<PlayerPosition>(p => p.startX == start.X && p.startY == start.Y && p.endX == target.X && p.endY == target.Y && p.clientNumber == me));

            var position = local.anim.transform.position;
            // The test expects clicks on a wall tile and on a brick tile to start no walk, so half
            // a second later the player has not moved.
            game.click(NezBomber.walls[0]);
            game.click(NezBomber.destructableBricks[0]);
            game.frames(0.5);
            Assert.Equal(position, local.anim.transform.position);
        }

        [Fact]
        public void theOpponentWalksTheMoveItSent()
        {
            game.settle();
            var start = tileOf(opponent);
            var target = freeNextTo(start);
            // The message reaches the game through the server asynchronously, so frames run only
            // once it has landed in NezBomber.moves.
            game.send(new PlayerPosition(start, target, opponent));
            until(() => NezBomber.moves.Count > 0);
            game.frames(1.5);

            Assert.Equal(target, tileOf(opponent));
        }

        [Fact]
        public void aRightClickDropsABombAndSendsIt_andAReceivedBombTicks()
        {
            game.settle();
            var tile = tileOf(me);
            var bombs = local.bombs;
            game.click(tile, right: true);

            Assert.Contains(tile, tilesWithTag(NezBomber.tagBomb));
            Assert.Equal(bombs - 1, local.bombs);
            until(() => game.hasReceived<Bomb>(b => b.x == tile.X && b.y == tile.Y && b.clientNumber == me));

            var opponentTile = tileOf(opponent);
            // The opponent's bomb is dropped where it stands, so bombsTicking then holds the local
            // bomb and this one.
            game.send(new Bomb(opponentTile, opponent));
            until(() => NezBomber.bombsTicking.Count == 2);
            // One more frame lets the scene add the new bomb entity before the tag lookup.
            game.frame();
            Assert.Contains(opponentTile, tilesWithTag(NezBomber.tagBomb));
        }

        [Fact]
        public void noBombWhenTheBombsAreUsedUp_norOnATileThatHasOne()
        {
            game.settle();
            var tile = tileOf(me);
            // settle emptied bombsTicking, so any entry after this click would come from the right
            // click made with no bombs left.
            local.bombs = 0;
            game.click(tile, right: true);
            Assert.Empty(NezBomber.bombsTicking);

            local.bombs = 2;
            // The second click finds a bomb already on the tile, so the count drops from 2 to 1,
            // not to 0.
            game.click(tile, right: true);
            game.click(tile, right: true);
            Assert.Single(NezBomber.bombsTicking);
            Assert.Equal(1, local.bombs);
        }

        [Fact]
        public void aBombBurnsInACross_breaksTheFirstBrick_andGivesItsBombBack()
        {
            game.settle();
            // The chosen bomb tile is free, has no wall behind the brick and shares neither row
            // nor column with the local player, so the fire can't reach the local player.
            var (bomb, brick) = bombNextTo(NezBomber.destructableBricks);
            // Zeroing the opponent's count means the 1 expected after the fire can only be the
            // bomb given back.
            NezBomber.players[opponent].bombs = 0;
            game.explode(bomb);

            var fire = tilesWithTag(NezBomber.tagExplosion);
            Assert.Contains(bomb, fire);
            Assert.Contains(brick, fire);
            // brick + (brick - bomb) is the tile past the brick, e.g. bomb (4, 5) and brick (5, 5)
            // give (6, 5). The fire must stop at the first brick.
            Assert.DoesNotContain(brick + (brick - bomb), fire);
            Assert.DoesNotContain(brick, NezBomber.destructableBricks);
            Assert.DoesNotContain(brick, tilesWithTag(NezBomber.tagBrick));

            game.frames(NezBomber.burnTime);
            Assert.Empty(tilesWithTag(NezBomber.tagExplosion));
            Assert.Equal(1, NezBomber.players[opponent].bombs);
        }

        [Fact]
        public void fireSetsOffABombInItsWay_andStopsAtWalls()
        {
            game.settle();
            var first = opponentSpawn();
            var second = freeNextTo(first);
            game.send(new Bomb(first, opponent));
            until(() => NezBomber.bombsTicking.Count == 1);
            game.frames(1);
            game.send(new Bomb(second, opponent));
            until(() => NezBomber.bombsTicking.Count == 2);
            // The first bomb has now ticked 1 s plus bombTime - 0.9 s, which is 0.1 s past its
            // time. The second has ticked only bombTime - 0.9 s, so it can be gone only because
            // the first one's fire set it off.
            game.frames(NezBomber.bombTime - 0.9);

            Assert.Empty(NezBomber.bombsTicking);
            var fire = tilesWithTag(NezBomber.tagExplosion);
            foreach (var bomb in new[] { first, second })
            {
                // wall is a direction that has a wall next to the bomb; bomb + wall + wall is the
                // tile behind that wall, which must stay free of fire.
                foreach (var wall in directions.Where(d => NezBomber.walls.Contains(bomb + d)))
                    Assert.DoesNotContain(bomb + wall + wall, fire);
            }
        }

        [Fact]
        public void aBrokenBrickShowsItsCollectable_whichIsPickedUpOrTakenByTheOpponentOrVanishes()
        {
            game.settle();
            var brick = game.revealCollectable();
            Assert.Contains(brick, tilesWithTag(NezBomber.tagCollectable));

            var position = local.anim.transform.position;
            // Puts the local player on the collectable's tile for two frames and then back, so the
            // pickup happens without a walk.
            local.anim.entity.setPosition(centre(brick));
            game.frame();
            game.frame();
            local.anim.entity.setPosition(position);
            Assert.DoesNotContain(brick, tilesWithTag(NezBomber.tagCollectable));
            // The RemoveCollectable that is sent must carry the local figures as they stand after
            // the pickup.
            until(() => game.hasReceived<RemoveCollectable>(r => r.x == brick.X && r.y == brick.Y && r.clientNumber == me
                && r.bombs == local.bombs && r.moveSpeed == local.moveSpeed && r.firePower == local.firePower));

            var taken = game.revealCollectable();
            // Stands for the opponent taking the second collectable. The assertions below read its
            // figures as 2 bombs, move speed 80 and fire power 3.
            game.send(new RemoveCollectable(taken, opponent, 2, 80, 3));
            // Fire power 3 shows the message has been handled; another 0.1 s of frames runs before
            // the entity is checked.
            until(() => NezBomber.players[opponent].firePower == 3);
            game.frames(0.1);
            Assert.DoesNotContain(taken, tilesWithTag(NezBomber.tagCollectable));
            Assert.Equal((2, 80), (NezBomber.players[opponent].bombs, NezBomber.players[opponent].moveSpeed));

            var lying = game.revealCollectable();
            // Left alone for collectableTime, the third collectable must vanish.
            game.frames(NezBomber.collectableTime);
            Assert.DoesNotContain(lying, tilesWithTag(NezBomber.tagCollectable));
        }

        [Fact]
        public void collectablesChangeTheFiguresWithinTheirLimits()
        {
            game.settle();
            var at = centre(tileOf(me));
            // The first frame adds the tagged entity under the local player; only then is the
            // ticker added to NezBomber.collectables, and the second frame picks it up.
            void pickUp(Ticker collectable)
            {
                Core.scene.createEntity(collectable.name, at).tag = NezBomber.tagCollectable;
                game.frame();
                NezBomber.collectables.Add(collectable);
                game.frame();
            }

            // Worked limits: speed goes from 120 to 160, and a second pickup leaves it at 160.
            // Reset gives 1 bomb, speed 40 and fire 2, and less speed or fewer bombs leave 40 and
            // 1. Fire stays at 5 going up and at 1 going down, and bombs go from 4 to 5 but no
            // higher.
            local.moveSpeed = 120;
            pickUp(new CollectableMoreSpeed("more-speed-1", 25, at));
            Assert.Equal(160, local.moveSpeed);
            pickUp(new CollectableMoreSpeed("more-speed-2", 25, at));
            Assert.Equal(160, local.moveSpeed);
            pickUp(new CollectableReset("reset", 25, at));
            Assert.Equal((1, 40, 2), (local.bombs, local.moveSpeed, local.firePower));
            pickUp(new CollectableLessSpeed("less-speed", 25, at));
            pickUp(new CollectableLessBombs("less-bombs", 25, at));
            Assert.Equal((1, 40), (local.bombs, local.moveSpeed));
            local.firePower = 5;
            pickUp(new CollectableMoreFire("more-fire", 25, at));
            Assert.Equal(5, local.firePower);
            local.firePower = 1;
            pickUp(new CollectableLessFire("less-fire", 25, at));
            Assert.Equal(1, local.firePower);
            local.bombs = 4;
            pickUp(new CollectableMoreBombs("more-bombs-1", 25, at));
            pickUp(new CollectableMoreBombs("more-bombs-2", 25, at));
            Assert.Equal(5, local.bombs);
        }

        [Fact]
        public void fireOnTheLocalPlayerKillsIt_andItMovesAndBombsNoMore()
        {
            game.settle();
            var tile = tileOf(me);
            var position = local.anim.transform.position;
            // Counts the tombstones already on this tile, since the game is shared across tests,
            // so the check is for exactly one more.
            var tombstones = Core.scene.entities.entitiesWithTag(0).Count(e => e.name == "Tombstone" && e.position == centre(tile));
            try
            {
                game.explode(tile);
                Assert.Equal(Status.Dead, local.status);
                Assert.Equal(Vector2.Zero, local.anim.transform.scale);
                Assert.Equal(tombstones + 1, Core.scene.entities.entitiesWithTag(0).Count(e => e.name == "Tombstone" && e.position == centre(tile)));

                var deadAt = local.anim.transform.position;
                // Neither a left click beside the tile nor a right click on it, with half a second
                // of frames, may move the dead player or start a bomb.
                game.click(freeNextTo(tile));
                game.click(tile, right: true);
                game.frames(0.5);
                Assert.Equal(deadAt, local.anim.transform.position);
                Assert.Empty(NezBomber.bombsTicking);
            }
            finally
            {
                // Reviving in finally leaves later tests a living player at its old position even
                // when an assert fails.
                game.revive(position);
            }
        }

        [Fact]
        public void clientTalkLeavesTheServersClientSetup()
        {
            // The fixture ran Client.Talk after joining as player 0 and before the game joined, so
            // the server's next number was 1 of 2.
            var setup = Assert.IsType<ClientSetup>(game.talkAnswer);
            Assert.Equal((1, 2), (setup.clientNumber, setup.maxClients));

            // what Talk and Level1 read from the network builds no type but the messages
            var other = new MemoryStream();
            new BinaryFormatter().Serialize(other, new Version(1, 0));
            other.Position = 0;
            Assert.Throws<SerializationException>(() => NezBomber.bfmt.Deserialize(other));
        }

        private Point opponentSpawn()
        {
            // startLocations.spawns holds a spawn index from 0 for each player, while the map
            // names spawns from 1: index 2 gives playerSpawn3.
            var spawns = Core.content.Load<TiledMap>("Maps/level1").getObjectGroup("Spawn");
            return tileOf(spawns.objectWithName("playerSpawn" + (game.startLocations.spawns[opponent] + 1)).position);
        }
    }
}
