/*
 * Describes a request for work on an entity. It holds the feature, the actor roles, the required
 * count per role and per-actor data, either copied from an ActorWorkFeature or passed in directly.
 * addWorker records workers per role as they are assigned, and cancelWork flags each of them as
 * canceled through its WorkComponent and then forgets them all. Requests order by creation, except
 * that two requests for the same entity compare as equal.
 */
using System.Collections.Generic;

using App.Editor.Events;
using ni.events;
using ni.game.logic.features;
using ni.utils.str;

namespace ni.game.logic.workqueue {
    public class AddEntityToQueueEvent : AbstractEvent, System.IComparable{
        /// <summary>
        /// Shared counter that gives each new instance a rising __system_index, which CompareTo
        /// uses.
        /// </summary>
        private static int __system_indexer = 0;
        public readonly int __system_index;

        public bool myIsActorWorkFeature;
        public bool myBlockCancel;
        public readonly Entity myEntity;
        public readonly FeatureBase myFeatureBase;
        public int myWorkersAtWorkPlace;
        
        private int myTotalActorsCount;
        private List<Str> myActorRoles;
        private Dictionary<Str, int> myActorCounts;
        private Dictionary<Str, List<ActorData>> myActorsData;

        /// <summary>
        /// Maps a role to its assigned workers; a role appears only after its first addWorker call.
        /// </summary>
        private readonly Dictionary<Str, List<Entity>> myWorkers = new Dictionary<Str, List<Entity>>();

        public ActorWorkFeature myActorWorkFeature {
            get {
                // The cast throws InvalidCastException if myFeatureBase is not an
                // ActorWorkFeature, which the second constructor does not rule out.
                return (ActorWorkFeature)(object)myFeatureBase;
            }
        }

        public AddEntityToQueueEvent(ActorWorkFeature feature, Entity entity) {
            __system_index = __system_indexer++;

            myFeatureBase = feature;
            myBlockCancel = feature.isBlockCancel();
            myIsActorWorkFeature = true;
            
            myTotalActorsCount = feature.getTotalActorsCount();
            myActorRoles = feature.getActorRoles();

            myActorCounts = feature.getActorCounts();
            myActorsData = feature.getActorsData();
            myEntity = entity;
        }

        /// <summary>
        /// On this path myBlockCancel is left false and myIsActorWorkFeature is set false.
        /// </summary>
        public AddEntityToQueueEvent(int totalActorCount, 
            List<Str> actorRoles, Dictionary<Str, 
            int> actorCounts,
            Dictionary<Str, List<ActorData>> actorsData,
            FeatureBase feature,
            Entity entity) {
            __system_index = __system_indexer++;
            myFeatureBase = feature;


            myIsActorWorkFeature = false;
            myTotalActorsCount = totalActorCount;
            myActorRoles = actorRoles;
            
            myActorCounts = actorCounts;
            myActorsData = actorsData;

            myEntity = entity;
        }

        public List<Entity> getWorkers(Str role) {
            // Returns null for a role with no assigned workers, unlike getAssignedWorkersCount,
            // which returns 0.
            if(myWorkers.ContainsKey(role))
                return myWorkers[role];
            return null;
        }

        public int getAssignedWorkersCount(Str workerRole) {
            if(myWorkers.ContainsKey(workerRole))
                return myWorkers[workerRole].Count;
            
            return 0;
        }

        public void addWorker(Str workerRole, Entity entity) {
            if(!myWorkers.ContainsKey(workerRole)) {
                myWorkers.Add(workerRole, new List<Entity>());
            }

            myWorkers[workerRole].Add(entity);
        }

        public void cancelWork() {
            var it = myWorkers.GetEnumerator();
            while(it.MoveNext()) {
                var items = it.Current.Value;
                for(int i = 0; i < items.Count; i++) {
                    var worker = items[i];
                    var workerWork = worker.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
                    
                    workerWork.workCanceled = true;
                }
            }
            // Because the map is cleared after flagging, any later count for any role reads 0.
            myWorkers.Clear();
        }

        public int CompareTo(object obj) {
            AddEntityToQueueEvent evt = (AddEntityToQueueEvent)obj;
            
            // Two requests for the same entity compare as 0 whatever their order; otherwise the
            // earlier one sorts first, e.g. indices 3 and 5 give -2.
            if(myEntity == evt.myEntity)
                return 0;

            return __system_index - evt.__system_index;
        }

        public List<Str> getActorRoles() {
            return myActorRoles;
        }

        public ActorData getActorData(Str actorRole, int actorNumber = 0) { 
            // Throws if the role is missing or if actorNumber is past the end of that role's list.
            return myActorsData[actorRole][actorNumber];
        }

        public int getRequiredWorkersCount(Str role) {
            // Throws KeyNotFoundException for a role that is not in the counts.
            return myActorCounts[role];
        }

        public int getTotalActorsAmount() {
            return myTotalActorsCount;
        }
    }
}
