/*
 * Drives one player's creature: it takes direction and action input from a keyboard and a gamepad
 * controller, pushes its rigidbody, and digs through every ground whose name starts with
 * "Foreground". It also spawns poop and dirt particles and keeps its score, health and rum text
 * current. Initialize builds the texts, a minimap marker and any missing sprite, rigidbody or
 * collider, then wires both controllers and clears a starting hole. Each frame, Update turns the
 * sprite, refreshes texts and minimap and spawns poop. PostUpdate then digs at the current
 * position and advances the timers that gate poop mode and dirt throwing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Nacktmull.Core;
using Nacktmull.Core.Components;
using System;
using System.Linq;

namespace Nacktmull.Components
{
    public class Nacktmull : Component
    {
        private const float ColliderRadius = 10f;
        private const float DigRadius = 20f;

        /// <summary>
        /// Seconds since poop mode last started. float.MaxValue stands for never started, so the
        /// first action is accepted. The isPoopMode property reads and writes through this field.
        /// </summary>
        private float lastPoopModeTime = float.MaxValue;
        /// <summary>
        /// Grows only during poop mode. Starting at 0.125 lets the first Update in poop mode spawn
        /// a poop at once, and each poop spends 0.125 s of it.
        /// </summary>
        private float lastPoopTime = 0.125f;
        /// <summary>
        /// Seconds since dirt was last thrown while walking. PostUpdate throws again only once this
        /// reaches 0.2.
        /// </summary>
        private float lastDirtThrowTime = 0.1f;

        private System.Collections.Generic.IEnumerable<DynamicTextureRenderer> diggableGrounds;
        private System.Collections.Generic.IEnumerable<DynamicTextureCollider> diggableColliders;

        /// <summary>
        /// Poop mode lasts 0.5 s after it starts, but a new start needs lastPoopModeTime above 1.0.
        /// This leaves at least 0.5 s between bursts.
        /// </summary>
        private bool isPoopMode
        {
            get { return lastPoopModeTime <= 0.5f; }
            set { lastPoopModeTime = value ? 0f : float.MaxValue; }
        }

        /// <summary>
        /// Player One or Two. It picks the UI render layer, the marker texture, the collision
        /// layers and the controller binding, so it must be set before Initialize.
        /// </summary>
        public PlayerIndex PlayerIndex;

        /// <summary>
        /// Countdown in seconds until the walking sound may play again.
        /// </summary>
        private float lastWalkTime;
        private Minimap miniMap;
        private GameObject crossOnMap;
        public int Treasure { get; set; }

        public int Rum = 4;

        private int healthPoints=5;

        private SoundEffect[] poopingSound;
        private SoundEffect walkingSound;

        public TextRenderer pointsText;
        public TextRenderer healthText;
        public TextRenderer rumText;

        /// <summary>
        /// True only if the latest direction input was non-zero. OnDirection resets it on every
        /// call, and PostUpdate reads it to decide on dirt throwing.
        /// </summary>
        private bool wasWalking;


        public bool IsDead;

        /// <summary>
        /// Setting health clamps negative values to 0, updates the health text and calls Die on
        /// reaching 0. Because it writes healthText, it relies on Initialize having run. Example:
        /// at 1, a poop hit sets 0 and IsDead becomes true; a further hit stays at 0 and calls Die
        /// again.
        /// </summary>
        public int HealthPoints
        {
            get { return healthPoints; }
            set 
            {
                healthPoints = value;

                if (healthPoints < 0)
                {
                    healthPoints = 0;
                }

                healthText.Text = healthPoints.ToString();

                if (healthPoints == 0)
                {
                    Die();
                }
            }
        }

        private void Die()
        {
            IsDead = true;
        }

        public override void Create()
        {
            walkingSound = ContentManager.Load<SoundEffect>("Sounds/Cartoon Walk");
            // One of these three sounds is picked at random each time poop mode starts.
            poopingSound = new SoundEffect[] {
                ContentManager.Load<SoundEffect>("Fart1"),
                ContentManager.Load<SoundEffect>("Fart2"),
                ContentManager.Load<SoundEffect>("Fart3"),
            };

            base.Create();
        }

        public override void Initialize()
        {

            // Nacktmull erstellen
            // UI

            GameObject pointsUI = new GameObject("PointsUI");
            pointsUI.Transform.LocalPosition = new Vector2(30f, 0f);
            pointsText = pointsUI.AddComponent<TextRenderer>();
            pointsText.Text = "0";
            // PlayerIndex.One is 0 and Two is 1, so this gives flag 1 or 2 and shows the text on
            // that player's layer only. A ZIndex of int.MaxValue orders it above other renderers.
            pointsText.RenderLayerFlags = (uint)PlayerIndex + 1;
            pointsText.ZIndex = int.MaxValue;
            pointsText.Color = Color.White;

            GameObject healthUI = new GameObject("HealthUI");
            healthUI.Transform.LocalPosition = new Vector2(140f, 0f);
            healthText = healthUI.AddComponent<TextRenderer>();
            healthText.Text = HealthPoints.ToString();
            healthText.RenderLayerFlags = (uint)PlayerIndex + 1;
            healthText.ZIndex = int.MaxValue;
            healthText.Color = Color.White;

            GameObject rumUI = new GameObject("RumUI");
            rumUI.Transform.LocalPosition = new Vector2(240f, 0f);
            rumText = rumUI.AddComponent<TextRenderer>();
            rumText.Text = Rum.ToString();
            rumText.RenderLayerFlags = (uint)PlayerIndex + 1;
            rumText.ZIndex = int.MaxValue;
            rumText.Color = Color.White;

            // Minimap
            GameObject minimap = Game.FindGameObject("MiniMap");
            miniMap = minimap.GetComponent<Minimap>();

            crossOnMap = new GameObject("Cross");
            crossOnMap.Transform.LocalScale = 0.1f;

            SpriteRenderer crossRenderer = crossOnMap.AddComponent<SpriteRenderer>();

            crossRenderer.TextureName = (PlayerIndex == PlayerIndex.One) ? "circle" : "circlered";
            // The minimap layer (flag 4) keeps the marker on the minimap only. The player sprite
            // below uses the game layers, flags 1 and 2, so it is seen by both players' layers.
            crossRenderer.RenderLayerFlags = DefaultLayers.MiniMap;

            // Components are added only when absent, so a GameObject that already carries one
            // keeps it. The rigidbody settings below are applied in either case.
            if (Renderer == null)
            {
                SpriteRenderer renderer = GameObject.AddComponent<SpriteRenderer>();
                renderer.TextureName = "nacktmull4";
                renderer.FrameCount = 4;
                renderer.FramesPerSecond = 10;
                renderer.BaseRotation = MathHelper.PiOver2;
                renderer.RenderLayerFlags = DefaultLayers.Game;
            }

            if (Rigidbody == null)
            {
                GameObject.AddComponent<Rigidbody>();
            }

            Rigidbody.UseGravity = false;
            Rigidbody.Dampening = 0.999999f;
            Rigidbody.Mass = 4;

            if (Collider == null)
            {
                CircleCollider collider = GameObject.AddComponent<CircleCollider>();
                collider.Radius = ColliderRadius;
                if (PlayerIndex == PlayerIndex.One)
                {
                    collider.CollisionClass = Collider.Layers.Player1;
                    // The mask leaves out this player's own poop layer.
                    collider.CollidesWithMask = Collider.Layers.All & ~Collider.Layers.Player1Poop;
                }
                else if (PlayerIndex == PlayerIndex.Two)
                {
                    collider.CollisionClass = Collider.Layers.Player2;
                    collider.CollidesWithMask = Collider.Layers.All & ~Collider.Layers.Player2Poop;
                }
                collider.OnCollide += (CollisionInfo collisionInfo) =>
                    {
                        // Only contacts with an object carrying a Poop component cost health, one
                        // point per callback. Every other collision is ignored.
                        Poop poop = collisionInfo.Collider.GameObject.GetComponent<Poop>();
                        if (poop == null)
                        {
                            return;
                        }

                        HealthPoints -= 1;
                    };
            }

            // Keyboard and gamepad feed the same three handlers, so either device can drive this
            // player.
            KeyboardController keyboard = GameObject.AddComponent<KeyboardController>();
            keyboard.PlayerIndex = PlayerIndex;
            keyboard.OnDirection += OnDirection;
            keyboard.OnActionStarted += OnActionStarted;
            keyboard.OnActionEnded += OnActionEnded;

            XBoxController xbox = GameObject.AddComponent<XBoxController>();
            xbox.PlayerIndex = PlayerIndex;
            xbox.OnDirection += OnDirection;
            xbox.OnActionStarted += OnActionStarted;
            xbox.OnActionEnded += OnActionEnded;

            var diggableGroundObjects = Game.FindGameObjectsStartingWith("Foreground");
            // ToArray runs the lookups once, so the set of grounds is fixed at Initialize and is
            // not queried again on every dig.
            diggableGrounds = diggableGroundObjects.Select((foreground) => foreground.GetComponent<DynamicTextureRenderer>()).ToArray();
            diggableColliders = diggableGroundObjects.Select((foreground) => foreground.GetComponent<DynamicTextureCollider>()).ToArray();
            // A 100-unit hole around the starting position clears room to move at the start.
            DigHole(100f, Vector2.Zero);
           
            base.Initialize();
        }

        private void OnActionStarted(int action, GameTime gameTime)
        {
            if (!IsEnabled) { return; }

            // Action 0 starts poop mode only when the previous start is more than 1 s old and rum
            // is left. Each start costs one rum and plays a sound with a random pitch from 0.25 to
            // 1.0.
            if (action == 0 && lastPoopModeTime > 1.0f && Rum > 0)
            {
                Random rand = new Random();
                poopingSound[rand.Next(poopingSound.Length)].Play(volume: 1f, pitch: (float)rand.NextDouble() * 0.75f + 0.25f, pan: 0f);

                this.isPoopMode = true;
                Rum--;
            }
        }

        private void OnActionEnded(int action, GameTime gameTime)
        {
            if (!IsEnabled) { return; }
        }

        private void OnDirection(Vector2 direction, GameTime gameTime)
        {
            // Cleared before the enabled check, so a disabled creature never counts as walking.
            wasWalking = false;

            if (!IsEnabled) { return; }

            // Clamped at 0 so the countdown does not keep sinking while the creature is idle.
            lastWalkTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (lastWalkTime < 0)
            {
                lastWalkTime = 0;
            }

            if (direction.LengthSquared() > 0)
            {
                wasWalking = true;
                direction.Normalize();

                // Atan2 takes X first here, so the angle is measured from the +Y axis: (0,1) gives
                // 0 and (1,0) gives π/2.
                float newDirectionAngle = (float)Math.Atan2(direction.X, direction.Y);
                Transform.LocalRotation = newDirectionAngle;

                // The walking sound plays at most once per 1.3 s of walking input.
                if (lastWalkTime <= 0)
                {
                    lastWalkTime = 1.3f;
                    walkingSound.Play();
                }
            }

            // A zero direction adds no force. Example: with mass 4 and a 1/60 s frame, the force
            // is 4 × 5000 / 60 ≈ 333 along the normalized direction.
            Rigidbody.AddForce(direction * Rigidbody.Mass * 5000f *
                (float) gameTime.ElapsedGameTime.TotalSeconds);
        }

        public override void Update(GameTime gameTime)
        {
            SpriteRenderer sRenderer = Renderer as SpriteRenderer;

            // When the facing direction has negative X, a vertical flip is added to the horizontal
            // one.
            if (Transform.Direction.X < 0)
            {
                sRenderer.SpriteEffects = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
            }
            else
            {
                sRenderer.SpriteEffects = SpriteEffects.FlipHorizontally;
            }

            pointsText.Text = Treasure.ToString();
            rumText.Text = Rum.ToString();

            miniMap.DrawWay(this.Transform.Position, (PlayerIndex == PlayerIndex.One) ? Color.SandyBrown : Color.Brown, 2);
            miniMap.ReportCrossPosition(crossOnMap.Transform, this.Transform);

            if (isPoopMode)
            {
                // The loop catches up on elapsed time. If more than 0.125 s has built up, several
                // poops spawn in one frame, each spending 0.125 s, and the remainder carries over.
                while (lastPoopTime >= 0.125f)
                {
                    Poop poop = new GameObject("Poop").AddComponent<Poop>();
                    // The spawn point is DigRadius behind the creature and 5 units to one side,
                    // with (Y, -X) used as a perpendicular of the facing direction. Each poop also
                    // releases 10 poop-textured dirt particles from the same point.
                    poop.SpawnOffset = -Transform.Direction * DigRadius - new Vector2(Transform.Direction.Y, -Transform.Direction.X) * 5f;
                    poop.Owner = this;
                    lastPoopTime -= 0.125f;

                    var poopTextures = new string[] { "poop (1)", "poop (2)", "poop (3)", "poop (4)", "poop (5)", "poop (6)", "poop (7)" };
                    for (int i = 0; i < 10; i++)
                    {
                        Dirt dirt = new GameObject("Dirt").AddComponent<Dirt>();
                        dirt.Owner = this;
                        dirt.Spread = 1f;
                        dirt.SpawnRadius = 0f;
                        dirt.MinSpeed = 200f;
                        dirt.MaxSpeed = 400f;
                        dirt.SpawnOffset = -Transform.Direction * DigRadius - new Vector2(Transform.Direction.Y, -Transform.Direction.X) * 5f;
                        dirt.TextureName = poopTextures[Dirt.random.Next(poopTextures.Length)];
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void PostUpdate(GameTime gameTime)
        {
            // Digs every frame at the current position. Dirt is thrown only when something was
            // actually dug, the creature was walking, and at least 0.2 s has passed since the last
            // throw.
            if (DigHole(DigRadius, Vector2.Zero))
            {
                if (lastDirtThrowTime >= 0.2f && wasWalking)
                {
                    var soilTextures = new string[] { "sand (1)", "sand (2)", "sand (3)", "sand (4)", "sand (5)", "sand (6)", "sand (7)" };
                    for (int i = 0; i < 10; i++)
                    {
                        Dirt dirt = new GameObject("Dirt").AddComponent<Dirt>();
                        dirt.Owner = this;
                        dirt.Spread = 1.5f;
                        dirt.SpawnRadius = DigRadius;
                        dirt.MinSpeed = 100f;
                        dirt.MaxSpeed = 400f;
                        dirt.TextureName = soilTextures[Dirt.random.Next(soilTextures.Length)];
                    }

                    lastDirtThrowTime = 0f;
                }
            }

            // The timers advance after the checks above. lastPoopTime stops growing outside poop
            // mode and keeps its remainder for the next burst.
            lastPoopModeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (isPoopMode)
            {
                lastPoopTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            lastDirtThrowTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            base.PostUpdate(gameTime);
        }

        private bool DigHole(float radius, Vector2 offset)
        {
            bool wasAnyGroundDug = false;
            
            foreach (DynamicTextureRenderer diggableGround in diggableGrounds)
            {
                // The dig call comes before the || so every ground is dug even after an earlier
                // one has reported a change. With the operands reversed, the remaining grounds
                // would be skipped.
                wasAnyGroundDug = DigHole(diggableGround, radius, offset) || wasAnyGroundDug;
            }

            return wasAnyGroundDug;
        }

        private bool DigHole(DynamicTextureRenderer diggableGround, float radius, Vector2 offset)
        {
            bool wasDig = false;
            Vector2 position = diggableGround.ToDynamicTextureSpace(Transform.Position + offset);
            // The ratio converts the radius into texture pixels, using the smaller dimension of
            // each. Example: a 512x512 texture with Width and Height of 1024 gives a ratio of 0.5,
            // so radius 20 becomes (int)10 × 2 = 20 pixels.
            float ratio = Math.Min(diggableGround.DynamicTextureWidth, diggableGround.DynamicTextureHeight) / (float) Math.Min(diggableGround.Width, diggableGround.Height);
            Color[] colors = diggableGround.DynamicContent;

            int dyradius = (int) (radius * ratio) * 2;

            // Scans the bounding square around the centre and skips pixels outside the texture,
            // outside the circle or already transparent. Only opaque pixels are cleared, so wasDig
            // is true only when a visible pixel changed.
            for (int x = (int) position.X - dyradius; x <= (int) position.X + dyradius; x++)
            {
                for (int y = (int) position.Y - dyradius; y <= (int) position.Y + dyradius; y++)
                {
                    if (x < 0 || x >= diggableGround.DynamicTextureWidth || y < 0 || y >= diggableGround.DynamicTextureHeight)
                    {
                        continue;
                    }

                    if (Vector2.DistanceSquared(position, new Vector2(x, y)) > dyradius * dyradius)
                    {
                        continue;
                    }

                    if (colors[x + y * diggableGround.DynamicTextureWidth].A == 0)
                    {
                        continue;
                    }

                    colors[x + y * diggableGround.DynamicTextureWidth] = Color.Transparent;
                    wasDig = true;
                }
            }

            // Invalidate is called only when a pixel changed, so untouched grounds are left alone.
            if (wasDig)
            {
                diggableGround.Invalidate();
            }

            return wasDig;
        }

        public override object Clone()
        {
            // Only PlayerIndex is copied. The clone starts with default health, rum and timers,
            // and builds its UI and components in its own Initialize.
            Nacktmull clone = new Nacktmull();
            clone.PlayerIndex = this.PlayerIndex;
            return clone;
        }
    }
}
