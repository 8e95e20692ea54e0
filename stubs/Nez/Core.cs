// Stand-in for the Nez engine (not the engine itself): the game loop, input and time that NezBomber calls, on MonoGame.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Nez
{
    public class Core : Game
    {
        static Scene _scene;
        public static NezContentManager content;

        /// <summary>
        /// Setting a scene makes it the one that is initialized, updated and drawn.
        /// </summary>
        public static Scene scene
        {
            get => _scene;
            set
            {
                _scene = value;
                _scene.initialize();
            }
        }

        public Core(int width, int height, bool isFullScreen, bool enableEntitySystems, string windowTitle, string contentDirectory)
        {
            new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = width,
                PreferredBackBufferHeight = height,
                IsFullScreen = isFullScreen
            };
            Window.Title = windowTitle;
            IsMouseVisible = true;
            content = new NezContentManager(Services, contentDirectory);
        }

        protected override void Initialize()
        {
            base.Initialize();
            Graphics.instance = new Graphics(new Batcher(GraphicsDevice));
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Time.deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Time.frameCount++;
            Scene.updateResolution(GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);
            Input.update(Mouse.GetState());
            _scene?.update();
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (_scene == null)
                return;
            GraphicsDevice.Clear(_scene.clearColor);
            _scene.render();
        }
    }

    public static class Time
    {
        /// <summary>
        /// Seconds since the last frame.
        /// </summary>
        public static float deltaTime;

        /// <summary>
        /// Frames updated so far.
        /// </summary>
        public static uint frameCount;
    }

    public static class Input
    {
        static MouseState _previousMouseState, _currentMouseState;

        public static bool leftMouseButtonPressed => _currentMouseState.LeftButton == ButtonState.Pressed && _previousMouseState.LeftButton == ButtonState.Released;
        public static bool rightMouseButtonPressed => _currentMouseState.RightButton == ButtonState.Pressed && _previousMouseState.RightButton == ButtonState.Released;

        /// <summary>
        /// The mouse in the scene's design coordinates.
        /// </summary>
        public static Vector2 mousePosition => (_currentMouseState.Position.ToVector2() - Scene.resolutionOffset) / Scene.resolutionScale;

        /// <summary>
        /// Takes this frame's mouse state; Core gives it the real mouse each frame.
        /// </summary>
        public static void update(MouseState mouseState)
        {
            _previousMouseState = _currentMouseState;
            _currentMouseState = mouseState;
        }
    }
}
