/*
 * Integrates 2D motion for its GameObject once per update. It applies optional gravity, then
 * frame-rate-independent damping, then moves and rotates using the new velocities. LastPosition
 * holds the position from before the step and LastVelocity the velocity after it.
 */
using Microsoft.Xna.Framework;
using System;

namespace Nacktmull.Core.Components
{
    public class Rigidbody : Component
    {
        public float Mass = 1.0f;
        public bool UseGravity;

        public float Dampening;
        public float AngularDampening;

        public Vector2 Velocity;
        public float AngularVelocity;

        internal Vector2 LastPosition;
        internal Vector2 LastVelocity;

        public Rigidbody()
        {
            Mass = 1;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            LastPosition = Transform.Position;

            if (UseGravity)
            {
                // The gain scales with Mass: Mass 1 at 1/60 s adds 16.35 to Y velocity per update.
                Velocity += Mass * Vector2.UnitY * 981 * elapsedTime;
            }

            AngularVelocity *= (float)Math.Pow(1.0f - AngularDampening, elapsedTime);
            // Dampening 0.5 halves velocity per second however many updates run, and 1 stops it
            // whenever time elapses.
            Velocity *= (float)Math.Pow(1.0f - Dampening, elapsedTime);

            Transform.Position += Velocity * elapsedTime;
            Transform.LocalRotation += AngularVelocity * elapsedTime;

            LastVelocity = Velocity;

            base.Update(gameTime);
        }

        public void AddForce(Vector2 force)
        {
            // An instant velocity change, not scaled by time: force 10 on Mass 2 adds 5.
            Velocity += force * (1.0f / Mass);
        }

        public override object Clone()
        {
            return new Rigidbody
            {
                UseGravity = UseGravity,
                Mass = Mass,
                Dampening = Dampening,
                AngularDampening = AngularDampening,
                Velocity = Velocity,
                AngularVelocity = AngularVelocity
            };
        }
    }
}
