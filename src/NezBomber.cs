/*
 * Hosts the game on Nez with a 1008-pixel square window drawing a 504-pixel design resolution, and
 * makes the menu the first scene. Static fields hold the state the whole game shares: ticker and
 * grid-point lists, entity tag numbers, the walk direction, the local player's bomb, fire and
 * speed values with their caps, a death flag and three countdown lengths.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using System;
using System.Collections.Generic;

namespace NezBomber
{
    public class NezBomber : Nez.Core
    {
        Scene.SceneResolutionPolicy policy;
        public static System.Random random = new System.Random();
        public static List<Ticker> bombsTicking = new List<Ticker>();
        public static List<Ticker> burningTiles = new List<Ticker>();
        public static List<Ticker> collectables = new List<Ticker>();

        public static List<Point> walls = new List<Point>();
        public static List<Point> destructableBricks = new List<Point>();
        public static List<Point> bombPoints = new List<Point>();

        /// <summary>
        /// The five tags are the distinct values 0 to 4, one per entity kind.
        /// </summary>
        public static int tagBrick = 0;
        public static int tagBomb = 1;
        public static int tagExplodingBomb = 2;
        public static int tagCollectable = 3;
        public static int tagExplosion = 4;

        public static Actor walkDirection = Actor.WalkDown;

        /// <summary>
        /// Each pair is a starting value and its cap, and every start is below its cap (1 of 5, 2
        /// of 5, 20 of 160).
        /// </summary>
        public static int localPlayerBombs = 1;
        public static int maxLocalPlayerBombs = 5;

        public static int firePower = 2;
        public static int maxFirePower = 5;

        public static int moveSpeed = 20;
        public static int maxMoveSpeed = 160;

        public static Sprite<Actor> localPlayer_Animation;
        public static Sprite<Actor> connectedPlayer_Animation;

        public static bool isLocalPlayerDead = false;

        public static double collectableTime = 25;
        public static double bombTime = 4;
        public static double burnTime = 2.5;

        public NezBomber()
            : base(1008, 1008, false, true, "Nez", "Content")
        {
            policy = Scene.SceneResolutionPolicy.ShowAllPixelPerfect;
            // ShowAllPixelPerfect scales the 504 design area by whole factors, so the 1008 window
            // gives an exact scale of 2.
            Scene.setDefaultDesignResolution(504, 504, policy);
            Window.AllowUserResizing = true;

        }

        protected override void Initialize()
        {
            base.Initialize();
            // Set only after base.Initialize, so the first scene is made once the Nez core is set
            // up.
            Core.scene = new Menu();
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
