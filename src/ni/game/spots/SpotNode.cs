/*
 * Node value in the spot graph, which takes its position and type from a spot entity, or has none
 * when built as a path terminator. It tracks the entities blocking it. A static set shared by all
 * nodes holds each node that is currently blocked, and removeBlocker fires unblock events based on
 * it.
 */
using System.Collections.Generic;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using ni.game.gameresources.events;
using UnityEngine;

namespace ni.game.spots {
    public class SpotNode {
        // ReSharper disable once InconsistentNaming
        private static readonly HashSet<SpotNode> myBlockedSpots = new HashSet<SpotNode>();
        public readonly    EntityBase       myEntity;
        public readonly    int            myType;
        private readonly   List<Entity>   myBlockers             = new List<Entity>();
        private readonly   TransformComponent       myTransformData;
        private readonly   bool           myPathTerminator;

        private static readonly ni.utils.str.Str str_AllSpotsUnblocked = ni.utils.str.Str.create("AllSpotsUnblocked");

        private static readonly ActionEvent myAllSpotsUnblocked = new ActionEvent("AllSpotsUnblocked");
        private static readonly ActionEvent mySpotUnblocked = new ActionEvent("SpotUnblocked");

        public Vector3 myPosition;

        public float myRadius = 0.24f;

        /// <summary>
        /// With a null entity, as for findPath's terminator, position stays zero until set and type
        /// stays 0.
        /// </summary>
        public SpotNode( EntityBase entity, bool isPathTerminator = false ) {
            myPathTerminator = isPathTerminator;
            myEntity         = entity;
            if ( myEntity != null ) {
                myTransformData = myEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                myPosition      = myTransformData.getPosition();
                myType          = myEntity.GetComponent<SpotHolder>(SpotHolder.TypeIndex).spot.myType;
            }
        }

        public bool isTerminator() {
            return myPathTerminator;
        }

        public bool isBlocked() {
            return myBlockers.Count > 0;
        }

        /// <summary>
        /// A blocker added twice is listed twice, so the node stays blocked until both entries are
        /// removed.
        /// </summary>
        public void addBlocker(Entity blocker) {
            myBlockers.Add(blocker);
            myBlockedSpots.Add(this);
        }

        public void removeBlockers() {
            // Iterates backwards because removeBlocker shrinks the list.
            for ( int i = myBlockers.Count - 1; i >= 0; i-- ) {
                Entity blocker = myBlockers[i];
                removeBlocker(blocker);
            }
        }

        public List<Entity> getBlockers() {
            return myBlockers;
        }

        /// <summary>
        /// SpotUnblocked fires whenever this node's list is empty after the call, even if it
        /// already was; AllSpotsUnblocked fires and the game variable is set to 1 whenever the
        /// shared set is empty.
        /// </summary>
        public void removeBlocker(Entity blocker) {
            myBlockers.Remove(blocker);
            if ( myBlockers.Count == 0 ) {
                myBlockedSpots.Remove(this);
                GameContext.Events.fireEvent(mySpotUnblocked);
            }

            if ( blockersCount() == 0 ) {
                GameContext.Events.fireEvent(myAllSpotsUnblocked);
                GameContext.GameLogic.getVariable(str_AllSpotsUnblocked).setValue(1);
            }
        }

        public static int blockersCount() {
            return myBlockedSpots.Count;
        }

        /// <summary>
        /// Empties only the shared set; each node's own blocker list stays as it is.
        /// </summary>
        public static void clearBlockers() {
            myBlockedSpots.Clear();
        }
    }
}
