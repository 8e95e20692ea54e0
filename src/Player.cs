/*
 * Holds one player's state: sprite, facing, bomb count, fire power and move speed (each with a
 * maximum), status and client number. The setters store any value as given. The max fields
 * therefore limit nothing unless callers compare against them.
 */
using Nez.Sprites;

namespace NezBomber
{
    public class Player
    {
        private Sprite<Actor> _anim;
        private Actor _walkDir;
        private int _bombs;
        private int _maxBombs;
        private int _firePower;
        private int _maxFirePower;
        private int _moveSpeed;
        private int _maxMoveSpeed;
        private Status _status;
        private int _clientNumber;

        public Sprite<Actor> anim
        {
            get
            {
                return _anim;
            }
            set
            {
                _anim = value;
            }
        }
        public Actor walkDir
        {
            get
            {
                return _walkDir;
            }
            set
            {
                _walkDir = value;
            }
        }

        public int bombs
        {
            get
            {
                return _bombs;
            }
            set
            {
                _bombs = value;
            }
        }
        public int maxBombs
        {
            get
            {
                return _maxBombs;
            }
            set
            {
                _maxBombs = value;
            }
        }

        public int firePower
        {
            get
            {
                return _firePower;
            }
            set
            {
                _firePower = value;
            }
        }
        public int maxFirePower
        {
            get
            {
                return _maxFirePower;
            }
            set
            {
                _maxFirePower = value;
            }
        }

        public int moveSpeed
        {
            get
            {
                return _moveSpeed;
            }
            set
            {
                _moveSpeed = value;
            }
        }
        public int maxMoveSpeed
        {
            get
            {
                return _maxMoveSpeed;
            }
            set
            {
                _maxMoveSpeed = value;
            }
        }

        public Status status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// PathfindOpponent indexes NezBomber.players by the client number carried in each move.
        /// </summary>
        public int clientNumber
        {
            get
            {
                return _clientNumber;
            }
            set
            {
                _clientNumber = value;
            }
        }

        /// <summary>
        /// Starts alive and facing down, with 1 of at most 5 bombs, fire power 2 of at most 5 and
        /// speed 40 of at most 160. PathfindOpponent multiplies moveSpeed by frame time in seconds,
        /// so 40 moves the sprite 40 pixels per second.
        /// </summary>
        public Player(int _clientNumber)
        {
            // The sprite starts with no animations; LoadActorAnimations is what registers walk
            // animations on a Sprite<Actor>.
            this.anim = new Sprite<Actor>();
            this.clientNumber = _clientNumber;
            this.walkDir = Actor.WalkDown;
            this.bombs = 1;
            this.maxBombs = 5;
            this.firePower = 2;
            this.maxFirePower = 5;
            this.moveSpeed = 40;
            this.maxMoveSpeed = 160;
            this.status = Status.Alive;
        }
    }
}
