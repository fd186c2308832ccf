using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Nacktmull.Core.Components
{
    /// <summary>
    /// Base for input sources, which report directions and numbered actions through the callbacks
    /// below.
    /// </summary>
    public class Controller : Component
    {
        /// <summary>
        /// Delegates cannot be written to XML, so the callbacks are left out of serialization.
        /// </summary>
        [XmlIgnore]
        public Action<Vector2, GameTime> OnDirection;

        /// <summary>
        /// Called when an action has been started, repeatedly called until the action has ended.
        /// </summary>
        [XmlIgnore]
        public Action<int, GameTime> OnActionStarted;
        /// <summary>
        /// Called when an action has ended.
        /// </summary>
        [XmlIgnore]
        public Action<int, GameTime> OnActionEnded;

        /// <summary>
        /// Holds the ids of actions that have started but not yet ended.
        /// </summary>
        protected List<int> activatedActions = new List<int>();

        protected void FireDirectionEvent(Vector2 direction, GameTime gameTime)
        {
            if (OnDirection != null)
            {
                OnDirection(direction, gameTime);
            }
        }

        protected void FireActionStartedEvent(int actionId, GameTime gameTime)
        {
            // The id is added every time, so an action fired repeatedly before it ends is listed
            // once per start.
            activatedActions.Add(actionId);

            if (OnActionStarted != null)
            {
                OnActionStarted(actionId, gameTime);
            }
        }

        protected void FireActionEndedEvent(int actionId, GameTime gameTime)
        {
            // Remove drops only one entry, so ids added by repeated starts may remain after the
            // end event.
            activatedActions.Remove(actionId);

            if (OnActionEnded != null)
            {
                OnActionEnded(actionId, gameTime);
            }
        }

        public override object Clone()
        {
            // a generic controller cannot be cloned
            // instead, inherited classes have to clone themselves
            throw new NotSupportedException();
        }
    }
}
