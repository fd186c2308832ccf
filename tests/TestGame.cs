using Microsoft.Xna.Framework;
using Nacktmull.Core;
using Nacktmull.Core.Components;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Nacktmull.Tests
{
    /// <summary>
    /// The real game, stepped by the tests: Step advances game time without waiting, Play runs
    /// the game's own loop (which reads the keyboard) one scripted step a frame, then exits.
    /// Games are kept, never disposed or finalized: MonoGame deletes a disposed game's GL context
    /// in the next game's loop, after SDL has closed its display.
    /// </summary>
    public class TestGame : NacktmullGame
    {
        private static readonly List<TestGame> games = new List<TestGame>();

        private List<Action> script;
        private int scriptFrame;
        private TimeSpan total;
        private bool capture;

        public Color[] Screen;

        public TestGame()
        {
            games.Add(this);
            RunOneFrame();
        }

        public void Step(float seconds = 1 / 60f, int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                total += TimeSpan.FromSeconds(seconds);
                Update(new GameTime(total, TimeSpan.FromSeconds(seconds)));
            }
        }

        public void DrawScreen()
        {
            capture = true;
            Draw(new GameTime(total, TimeSpan.Zero));
        }

        public Color Pixel(int x, int y)
        {
            return Screen[x + y * GraphicsDevice.PresentationParameters.BackBufferWidth];
        }

        /// <summary>
        /// Shows the window and runs the steps, one a frame, after 20 frames in which the window
        /// comes up to receive keys; tells whether the game ended before the steps were done.
        /// </summary>
        public bool Play(params Action[] steps)
        {
            script = Wait(20).Concat(steps).ToList();
            scriptFrame = 0;
            Run();
            return script != null;
        }

        public static Action Press(string key)
        {
            return () => Process.Start("xdotool", "keydown " + key).WaitForExit();
        }

        public static Action Release(string key)
        {
            return () => Process.Start("xdotool", "keyup " + key).WaitForExit();
        }

        public static IEnumerable<Action> Wait(int frames)
        {
            return Enumerable.Repeat<Action>(() => { }, frames);
        }

        /// <summary>
        /// Steps that press and release each key in turn, a few frames apart.
        /// </summary>
        public static Action[] Keys(params string[] keys)
        {
            return keys.SelectMany(k => Wait(5).Prepend(Press(k)).Append(Release(k)).Concat(Wait(5))).ToArray();
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (script == null)
            {
                return;
            }
            if (scriptFrame < script.Count)
            {
                script[scriptFrame++]();
            }
            else
            {
                script = null;
                Exit();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (capture)
            {
                Screen = new Color[GraphicsDevice.PresentationParameters.BackBufferWidth * GraphicsDevice.PresentationParameters.BackBufferHeight];
                GraphicsDevice.GetBackBufferData(Screen);
                capture = false;
            }
        }

        public T Find<T>(string name) where T : Component
        {
            return FindGameObject(name).GetComponent<T>();
        }

        public IEnumerable<T> All<T>() where T : Component
        {
            return FindGameObjectsStartingWith("").Select(g => g.GetComponent<T>()).Where(c => c != null);
        }
    }
}
