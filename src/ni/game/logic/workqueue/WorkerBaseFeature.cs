/*
 * Decides which worker would walk to a piece of work, plans its route over the level's spot graph,
 * shows a timed red/green waypoint trail with pulsing blockers when that route is not usable, and
 * detects when a running worker has reached its target. bind registers each instance under its
 * role with UnitWorkQueue. For self-based workers it also builds a separate base entity at the
 * worker's position, which later path searches start from. findPathTo picks the start, findPath
 * runs the search and appends an end node, and isPathPassable judges the result.
 * processWorkRequest then hands the path to the worker with atPlace as its arrival test. The
 * display state and search buffers are static, so all instances share one waypoint display and one
 * set of scratch lists.
 */
using System;
using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using Effects;
using Modifiers;
using ni.ai.b3;
using ni.algo.graph;
using ni.animation.mesh;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic.features;
using ni.game.spots;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.draw;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;

namespace ni.game.logic.workqueue {
    public class WorkerBaseFeature : FeatureBase {
        public string myDot;
        /// <summary>
        /// Start point for path searches in findPathTo: the bound entity itself, or for a
        /// self-based worker the separate base entity created in bind; null after unbind.
        /// </summary>
        public EntityBase myWorkerBaseEntity;
        /// <summary>
        /// Loaded from the "selfbased" key; when set, bind treats the bound entity as a worker and
        /// gives it its own base entity.
        /// </summary>
        public bool mySelfBased;
        public bool myInvisibleAtBase;
        
        private static readonly Str str_worker_parked = Str.create("worker.parked");
        
        /// <summary>
        /// Margin added on every side of the target box in atPlace's fallback test; with the
        /// zero-size box from getTargetForUnitWithoutBase, the worker must be within 0.08 of the
        /// target point on both axes.
        /// </summary>
        private const  float           DIST         = 0.08f;
        /// <summary>
        /// Pending job that clears the current waypoint display; held so a newer display or
        /// destroyImpossiblePath can cancel it first.
        /// </summary>
        private static Job             myShowImpassablePath = null;
        /// <summary>
        /// Pending waypoint-creation jobs, one per path node, cancelled together by
        /// destroyImpossiblePath.
        /// </summary>
        private static List<Job>       myCreateImpassablePath = new List<Job>();
        /// <summary>
        /// Waypoint entities already created for the current display, destroyed by
        /// destroyImpossiblePath.
        /// </summary>
        private static List<Entity>    myImpossiblePath     = new List<Entity>();
        /// <summary>
        /// Pulse tweens running on the current path's blockers; completed and destroyed when the
        /// next display starts.
        /// </summary>
        private static List<Tween>     myBlockersTweens     = new List<Tween>();
        /// <summary>
        /// When true, every waypoint is tinted red; set for a path with no worker base and latched
        /// by the first blocked node _createWayPoint meets.
        /// </summary>
        private static bool            bRedFlagForShowImpassablePath = false;

        /// <summary>
        /// Scratch lists reused by findPath on each call to collect interaction dots and their
        /// world positions; their contents are only valid until the next call.
        /// </summary>
        private static readonly List<Dot>                             myDotsResult          = new List<Dot>();
        private static readonly ActionList<Vector3>                   myDotsPositionsResult = new ActionList<Vector3>(8);
        private static readonly InteractionDotsYComparer              myInteractionDotsYComparer = new InteractionDotsYComparer();

        public WorkerBaseFeature() {

        }

        public override void loadFromJson(JsonSerializer json) {
            base.loadFromJson(json);
            myDot               = json.getString("dot");
            mySelfBased         = json.getBool("selfbased");
            myInvisibleAtBase = json.getBool("invisibleAtBase");
        }

        public override void bind(Entity entity) {
            base.bind(entity);
            // Registration happens for every bound entity, self-based or not, and unbind undoes
            // it.
            UnitWorkQueue.registerWorkerRole(myRole, this);
            myWorkerBaseEntity = entity;

            if (mySelfBased) {
                UnitWorkQueue.incWorker(myRole, entity);
                UnitsManager.insertBrain(entity, AIEngine.getBTree(SystemStrings.str_idle));

                // create Worker
                FeatureCallbacks roleTypeComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
                GameContext.ObjectDescriptors.getRoleTypeHandler(roleTypeComponent.descriptor.getRoleType())(entity, roleTypeComponent.descriptor.getRoleType());

                // UpdateWorkerData: pos, camera, seq
                TransformComponent transformDataComponent = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);

                WorkDataComponent parkedComp = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                // The parked flag goes into the worker's work data before
                // storeInitialCameraAndPosition records its start state in the same component.
                parkedComp.data.Put(str_worker_parked, true);
                transformDataComponent.applyTransform();

                CompassDirection cameraComponent   = entity.GetComponent<CompassDirection>(CompassDirection.TypeIndex);
                MeshAnimationState changeableComponent = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                // The compass direction is synced to the animator's current camera index, the same
                // index stored as the initial camera below.
                cameraComponent.SetDirection(changeableComponent.meshAnimator.getCameraIndex());
                UnitWorkQueue.storeInitialCameraAndPosition(parkedComp, changeableComponent.meshAnimator.getCameraIndex(), transformDataComponent.getPosition(), changeableComponent.meshAnimator.getCurrentSequenceIndex());

                // create Worker's BaseObject
                myWorkerBaseEntity = GameContext.ParticlePool.CreateEntity();
                // The base entity gets a serializer holder, a dot registry, a toggleable effect
                // carrying the destroy-entity policy, and a transform bound to a fresh BaseObject
                // placed on the grid layer at the worker's x and y.
                myWorkerBaseEntity.AddComponent(GameContext.ParticlePool.CreateComponent<SerializerHolder>());
                myWorkerBaseEntity.AddComponent(GameContext.ParticlePool.CreateComponent<DotRegistry>());
                ToggleableEffect fc = myWorkerBaseEntity.AddComponent<ToggleableEffect>(GameContext.ParticlePool.CreateComponent<ToggleableEffect>());
                fc.effects.Add(CommonSerializer._DestroyEntityPolicy);
                BaseObject workerBaseObject = BaseObject.createObject<BaseObject>(null, true);
                TransformComponent tdcWorkerBase = myWorkerBaseEntity.AddComponent<TransformComponent>(GameContext.ParticlePool.CreateComponent<TransformComponent>());
                tdcWorkerBase.setBaseObject(workerBaseObject);

                workerBaseObject.name = "WORKERBASE: " + myRole;
                
                EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                levelObject.getGridLayer().addChild(workerBaseObject);
                tdcWorkerBase.x = transformDataComponent.x;
                tdcWorkerBase.y = transformDataComponent.y;

                // "register" and fire registerWorkerRole
                GameContext.ParticlePool.Register(myWorkerBaseEntity);
                // The z copy and the registerWorkerRole event are queued on the secondary ticker
                // with delay 0 instead of running inside bind; the copy reads the worker's Unity
                // transform z at the time the job runs.
                GameContext.SecondaryTicker.Add(0, () => {
                        tdcWorkerBase.z = transformDataComponent.getBaseObject()._sys_transform.localPosition.z;
                        GameContext.Events.fireEvent(new ActionEvent("registerWorkerRole"));
                    }, "create worker base");
            }
        }

        public override void unbind(Entity entity) {
            base.unbind(entity);
            UnitWorkQueue.unRegisterWorkerRole(myRole, this);
            myWorkerBaseEntity = null;
        }

        /// <summary>
        /// Tears down the current waypoint display in order: the pending clear job, any waypoint
        /// jobs that have not run yet, then the waypoint entities already shown. Blocker tweens are
        /// left to showImpassablePath.
        /// </summary>
        private static void destroyImpossiblePath() {
            if ( myShowImpassablePath != null ) {
                GameContext.PrimaryTicker.Cancel(myShowImpassablePath);
                myShowImpassablePath = null;
            }
            if ( myCreateImpassablePath.Count > 0 ) {
                for ( int i = 0; i < myCreateImpassablePath.Count; i++ ) {
                    Job job = myCreateImpassablePath[i];
                    GameContext.PrimaryTicker.Cancel(job);
                }
                myCreateImpassablePath.Clear();
            }
            for ( int i = 0; i < myImpossiblePath.Count; i++ ) {
                EntityUtils.destroyEntity(myImpossiblePath[i]);
            }
            myImpossiblePath.Clear();
        }

        /// <summary>
        /// Returns the path a worker of the given role would take to itemToWorkOn, or null. With no
        /// role, the first actor role of the item's ActorWorkFeature is used; null comes back if
        /// there is no such feature or no actors. workerBaseFeature is set only when a registered
        /// base exists for the role. Otherwise the search starts from the first entity holding one
        /// of the descriptor's base roles, and workerBaseFeature stays null, which callers read as
        /// having no worker base.
        /// </summary>
        public static List<Node<SpotNode>> findPathTo(EntityBase itemToWorkOn, out WorkerBaseFeature workerBaseFeature, Str workerRole = null) {
            workerBaseFeature = null;
            if ( workerRole == null ) {
                var comp       = EntityUtils.getActorWorkFeature(itemToWorkOn);
                if (comp == null) {
                    return null;
                }
                if ( comp.getTotalActorsCount() == 0 ) {
                    return null;
                }
                workerRole = comp.getActorRoles()[0];
            }
            
            List<Node<SpotNode>> path = null;
            var itemBases = UnitWorkQueue.getWorkerBases(workerRole);
            // if we have a base already we're running to work. each worker has own base for sure. but there can be double workers by it's types
            if (itemBases != null && itemBases.Count > 0) {
                // Only the first registered base is used when several share the role.
                workerBaseFeature = itemBases[0];
                path = findPath(workerBaseFeature.myWorkerBaseEntity, itemToWorkOn);
            } else {
                var desc = GameContext.ObjectDescriptors.getDescriptor(workerRole);
                if (desc != null && desc.getBaseRole() != null) {
                    // Base roles are tried in order; the first with any entity is used, and the
                    // result stays null if none has one.
                    foreach (var entry in desc.getBaseRole()) {
                        var entityWithRole = GameContext.ObjectDescriptors.getEntitiesWithRole(entry);
                        if ( entityWithRole.Count > 0) {
                            path = findPath(entityWithRole[0], itemToWorkOn);
                            break;
                        }
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Shows the path only when it is not usable, meaning non-null and either without a worker
        /// base or failing isPathPassable; it then returns true. A usable or null path just clears
        /// any current display and returns false. When workerBaseFeature is null the passability
        /// check is skipped, so blockers stays null, nothing pulses and every waypoint is red.
        /// </summary>
        public static bool showImpassablePath(List<Node<SpotNode>> path, WorkerBaseFeature workerBaseFeature) {
            if ( path != null ) {
                List<Entity> blockers = null;
                if (workerBaseFeature == null || !isPathPassable(path, out blockers)) {
                    destroyImpossiblePath();

                    // clean blockers' tweens
                    for ( int i = 0; i < myBlockersTweens.Count; i++ ) {
                        var tween = myBlockersTweens[i];
                        tween.Complete(false);
                        tween.destroy(false);
                    }
                    myBlockersTweens.Clear();
                    
                    // create blockers' tweens
                    if ( blockers != null ) {
                        for ( int i = 0; i < blockers.Count; i++ ) {
                            Entity blocker = blockers[i];
                            // A pulse tween already stored on the blocker under PulseScaleKey is
                            // reused and restarted; otherwise a triple-scale effect is created and
                            // stored there for the next call.
                            Tween tween = EntityUtils.getTweenFromTweenComponent(blocker, EffectFactory.PulseScaleKey);
                            if (tween == null) {
                                tween = EffectFactory.TripleScaleEffect(blocker, true);
                                EntityUtils.addTweenToTweenComponent(blocker, EffectFactory.PulseScaleKey, tween);
                            }
                            tween.Reset();
                            TweenManager.Add(tween);
                            myBlockersTweens.Add(tween);
                        }
                    }
                    
                    // create no_spots' waypoints
                    bRedFlagForShowImpassablePath = workerBaseFeature == null;
                    // Waypoint i is scheduled with delay 5 * i, so the trail appears node by node
                    // from the start of the path.
                    for ( int i = 0; i < path.Count; i++ ) {
                        createWayPoint(path, i);
                    }

                    // After a delay of 2000 the whole display is removed; the job clears its own
                    // handle first, so destroyImpossiblePath does not cancel the job that is
                    // running.
                    myShowImpassablePath = GameContext.PrimaryTicker.Add(2000, () => { myShowImpassablePath = null; destroyImpossiblePath();}, "destroy path");
                    return true;
                }
            } 
            destroyImpossiblePath();
            return false;
        }

        /// <summary>
        /// Returns the index of the interaction dot closest to point in x and y (z is ignored) and
        /// its squared distance; on an empty list it returns -1 with float.MaxValue.
        /// </summary>
        private static int getNearestDot(ActionList<Vector3> interactionDots, Vector3 point, out float minSqrMagnitude) {
            int index = -1;
            minSqrMagnitude = float.MaxValue;
            for ( int i = 0; i < interactionDots.GetCount(); i++ ) {
                Vector2 sub = new Vector2(point.x - interactionDots.GetAt(i).x, point.y - interactionDots.GetAt(i).y);
                if ( sub.sqrMagnitude < minSqrMagnitude ) {
                    minSqrMagnitude = sub.sqrMagnitude;
                    index           = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Walks the path segment by segment and stops at the first node whose nearest interaction
        /// dot is closer than the next node: the rest of the path is removed and that dot's index
        /// is returned. Example: node 0 at (0,0), node 1 at (1,0) and a dot at (0.5,0) give segment
        /// length squared 1 against 0.25, so only node 0 remains. If no segment qualifies, the
        /// whole path stays and the dot nearest the last node is chosen. The path needs at least
        /// one node.
        /// </summary>
        private static int cutPathToInteractionDots(List<Node<SpotNode>> path, ActionList<Vector3> interactionDots) {
            float minSqrMagnitude;
            for ( int i = 0; i < path.Count - 1; i++ ) {
                Node<SpotNode> pathPart0            = path[i];
                Node<SpotNode> pathPart1            = path[i+1];
                Vector2 pathPart0Pos     = pathPart0.getValue().myPosition;
                Vector2 pathPart1Pos     = pathPart1.getValue().myPosition;
                Vector2 sub              = pathPart1Pos - pathPart0Pos; 
                int nearestDotIndex = getNearestDot(interactionDots, pathPart0Pos, out minSqrMagnitude);
                if ( sub.sqrMagnitude > minSqrMagnitude ) {
                    // Removing from the end keeps the indices still to be removed valid.
                    for ( int j = path.Count - 1; j > i; j-- ) {
                        path.RemoveAt(j);
                    }
                    return nearestDotIndex;
                }
            }

            Node<SpotNode> lastPathPart = path[path.Count - 1];
            return getNearestDot(interactionDots, lastPathPart.getValue().myPosition, out minSqrMagnitude);
        }

        /// <summary>
        /// Searches the spot graph from the spot nearest from to the spot nearest to's blocker dot,
        /// or nearest its position when it has none. Returns the node list with one extra
        /// terminator node at the end; null when to has no transform, the graph has fewer than two
        /// nodes or the search finds nothing. With interactionDotName set, the path is cut short at
        /// the best free interaction dot of that name, and the end node is placed on it.
        /// </summary>
        public static List<Node<SpotNode>> findPath(EntityBase from, EntityBase to, Str interactionDotName = null) {
            // initial unit's spot
            EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
            Vector3 fromPos = from.GetComponent<TransformComponent>(TransformComponent.TypeIndex).getPosition();
            Spot fromSpot  = levelObject.findNearestSpot(fromPos);

            // target entity's spot
            TransformComponent tdc = to.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (tdc == null) {
                return null;
            }

            Vector3 toPos;
            Spot toSpot;
            Dot dot = DotRegistry.FindFirstDotByName(to, SystemStrings.str_blocker);
            if(dot != null) {
                toPos = DotRegistry.ComputeDotPosition(to, dot, tdc, false);
                toSpot = levelObject.findNearestSpot(toPos);
            } else {
                toPos = tdc.getPosition();
                toSpot = levelObject.findNearestSpot(toPos);
            }
            
            Graph<SpotNode> spotGraph = levelObject.getSpotGraph();
            // Search state left in the nodes by an earlier search is cleared before this one runs.
            spotGraph.clearNodeStates();
            if (spotGraph.getNodesCount() < 2) {
                return null;
            }
            // Blocked spots cost 10000 instead of 1, so routes avoid them when any other route
            // exists but can still pass through them; isPathPassable checks for that afterwards.
            List<Node<SpotNode>> path = WaveSearch<SpotNode>.findPath(spotGraph.getNode(fromSpot.mySpotData), spotGraph.getNode(toSpot.mySpotData), (SpotNode spot) => {
                if (spot.isBlocked()) {
                    return 10000;//infinity
                }
                return 1;
            });
            if ( path != null ) {
                bool bInteractionDot = false;
                if ( !Str.isNullOrEmpty(interactionDotName) ) {
                    myDotsResult.Clear();
                    DotRegistry cDots = to.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
                    cDots.AddDots(myDotsResult);
                    // Keeps dots whose data equals the requested name or contains "interaction";
                    // the rest are dropped before sorting.
                    for (int i = myDotsResult.Count - 1; i >= 0; i--) {
                        if ( myDotsResult[i].myData == interactionDotName || myDotsResult[i].myData.ToString().Contains("interaction")) {
                            continue;
                        }    
                        myDotsResult.RemoveAt(i);
                    }
                    // Sorted by ascending y, so in the next loop a dot with higher y gets a larger
                    // index and a larger z offset; for example, index 0 gets z - 0.01 and index 2
                    // gets z - 0.009.
                    myDotsResult.Sort(myInteractionDotsYComparer);
                    for (int i = myDotsResult.Count - 1; i >= 0; i--) {
                        // The dot is replaced by a clone, so the z change goes to a new Dot object
                        // and not to the instance AddDots put in the list.
                        Dot newDot = myDotsResult[i].clone();
                        myDotsResult.RemoveAt(i);
                        // so the newDot will be sorted at the end
                        myDotsResult.Insert(i, newDot);
                        Vector3 p = newDot.myPosition;
                        newDot.myPosition = new Vector3(p.x, p.y, -0.01f + p.z + i * 0.0005f);
                    }

                    // Only enabled dots with exactly the requested name survive.
                    for (int i = myDotsResult.Count - 1; i >= 0; i--) {
                        Dot dot1 = myDotsResult[i];
                        if (cDots.IsDotDisabled(dot1.myId) || dot1.myData != interactionDotName) { // the interaction dot is registered by the running unit 
                            myDotsResult.RemoveAt(i);
                        }
                    }

                    // With no dot left, the path and end position stay as the plain search
                    // produced them.
                    if (myDotsResult.Count > 0) {
                        myDotsPositionsResult.Clear();
                        for ( int i = 0; i < myDotsResult.Count; i++ ) {
                            myDotsPositionsResult.Add(DotRegistry.ComputeDotPosition(to, myDotsResult[i], tdc, false));
                        }

                        // The chosen index refers to myDotsResult and myDotsPositionsResult alike,
                        // since both were filled in the same order.
                        int interactionDotIndex = cutPathToInteractionDots(path, myDotsPositionsResult);
                        // Disabling the chosen dot makes the filter above skip it, so repeated
                        // calls with the same name pick different dots until it is enabled again.
                        cDots.DisableDot(myDotsResult[interactionDotIndex].myId);
                        toPos = myDotsPositionsResult.GetAt(interactionDotIndex);
                        bInteractionDot = true;
                    }
                }
                
                // fill the last path with the target position
                var endSpot = new SpotNode(null, true);
                // The end node is a terminator with no entity. At an interaction dot it takes the
                // dot's full position; otherwise it takes the target's x and y, with z 0.001 below
                // the last spot's z.
                Node<SpotNode> lastPathPart = path[path.Count - 1];
                if (bInteractionDot) {
                    endSpot.myPosition = toPos;
                } else {
                    endSpot.myPosition = new Vector3(toPos.x, toPos.y, lastPathPart.getValue().myPosition.z - 0.001f);
                }
                path.Add(new Node<SpotNode>(endSpot));
            }
            return path;
        }

        /// <summary>
        /// The job is kept in myCreateImpassablePath so a newer display can cancel waypoints that
        /// have not appeared yet.
        /// </summary>
        private static void createWayPoint(List<Node<SpotNode>> path, int index) {
            Job job = GameContext.PrimaryTicker.Add(5 * index, () => { _createWayPoint(path, index); }, "show waypoints");
            myCreateImpassablePath.Add(job);
        }

        private static readonly Str str_wrongpoint = Str.create("wrongpoint");
        private static readonly Vector4 redRGBT = new Vector4(1.0f, 0.0f, 0.0f, 0.75f);
        private static readonly Vector4 greenRGBT = new Vector4(0.0f, 1.0f, 0.0f, 0.75f);
        private static readonly Str str_waypoint = Str.create("waypoint");

        /// <summary>
        /// Creates one waypoint marker at the node's position on the grid layer and fades it in.
        /// Once a blocked node is met the red flag stays set, so every waypoint created after it is
        /// red too; green ones appear only before the first blocked node.
        /// </summary>
        private static void _createWayPoint(List<Node<SpotNode>> path, int index) {
            Entity wrongPointEntity = new MeshAnimatorSerializer(str_wrongpoint, SystemStrings.str_idle0).createEntity();
            TransformComponent tdcWrongPoint = wrongPointEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            BaseObject wrongPoint = tdcWrongPoint.getBaseObject();

            Vector3 pos = path[index].getValue().myPosition;
            if ( bRedFlagForShowImpassablePath || path[index].getValue().isBlocked() ) {
                wrongPoint.rendererHolder.setRGBT(redRGBT);
                bRedFlagForShowImpassablePath = true;
            } else {
                wrongPoint.rendererHolder.setRGBT(greenRGBT);
            }

            myImpossiblePath.Add(wrongPointEntity);
            EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
            levelObject.getGridLayer().addChild(wrongPoint, pos);
            // the more closer to worker the less the opacity
            float startAlpha = 1.0f;
            // Paths of up to five nodes are fully opaque. Longer ones keep the first 60 percent of
            // indices at 0.4 and ramp the rest: for 10 nodes, indices 0 to 5 get 0.4, then 6, 7, 8
            // and 9 get 0.4, 0.55, 0.7 and 0.85, so the last never reaches 1.
            if ( path.Count > 5 ) {
                int numOpacities0 = (int) (path.Count * 0.6f);
                if (numOpacities0 > index) {
                    startAlpha = 0.4f;
                } else {
                    int num60Points = path.Count - numOpacities0;
                    startAlpha = 0.4f + (index - numOpacities0) * (0.6f / num60Points);
                }
            }
            TweenComponent atc = wrongPointEntity.GetComponent<TweenComponent>(TweenComponent.TypeIndex);
            // Markers without a tween component are shown with no fade.
            if ( atc != null ) {
                var tween = EffectFactory.FadeInEffect(wrongPointEntity, 0.2f, startAlpha, true, true);
                if ( tween != null ) {
                    TweenManager.Add(tween);
                    atc.addTween(str_waypoint, tween);
                }
            }
        }

        /// <summary>
        /// A path is passable with no blocked node, or with exactly one when that node is the end:
        /// the last node, or the one before a terminator. Example: A, B blocked, C, terminator
        /// fails, while A, B, C blocked, terminator passes. Two or more blocked nodes fail at once,
        /// and a null path fails with no blockers. blockers is the first blocked node's own list
        /// from getBlockers, not a copy.
        /// </summary>
        public static bool isPathPassable(List<Node<SpotNode>> path, out List<Entity> blockers) {
            blockers = null;
            if ( path == null ) {
                return false;
            }

            int blockCounter = 0;
            for ( int i = 0; i < path.Count; i++ ) {
                Node<SpotNode> nodeAtPath = path[i];
                if ( nodeAtPath.getValue().isBlocked() ) {
                    if ( blockers == null ) {
                        blockers = nodeAtPath.getValue().getBlockers();
                    }
                    blockCounter++;
                    if ( blockCounter > 1 ) {
                        return false;
                    }
                }
            }
            if ( blockCounter == 1 ) {
                // path can bo completed where the last node is blocked or just the prevolast when we have a terminator
                SpotNode lastNode = path[path.Count - 1].getValue();
                if ( lastNode.isTerminator() ) {
                    SpotNode lastNodeWithoutTerminator = path[path.Count - 2].getValue();
                    bool lastSpotBlocked = lastNodeWithoutTerminator.isBlocked();
                    if ( lastSpotBlocked && blockers == null ) {
                        blockers = lastNodeWithoutTerminator.getBlockers();
                    }
                    return lastSpotBlocked;
                }
                return lastNode.isBlocked();
            }
            return true;
        }

        /// <summary>
        /// True only if every actor role of the feature has a path to the target that passes
        /// isPathPassable and starts from a registered worker base; the base-role fallback in
        /// findPathTo counts as failure. An empty role list gives true.
        /// </summary>
        public static bool isAllRequiredPathsPassable(EntityBase targetEntity, ActorWorkFeature actorWorkFeature) {
            var roles = actorWorkFeature.getActorRoles();
            for ( int i = 0; i < roles.Count; i++ ) {
                WorkerBaseFeature workerBaseFeature;
                List<Node<SpotNode>> path    = findPathTo(targetEntity, out workerBaseFeature, roles[i]);
                if ( path == null || !isPathPassable(path) || workerBaseFeature == null ) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Overload that discards the blockers list.
        /// </summary>
        public static bool isPathPassable(List<Node<SpotNode>> path) {
            List<Entity>  blockers;
            return isPathPassable(path, out blockers);
        }

        /// <summary>
        /// Sends the worker along path to the event's entity. It switches the worker's tree to the
        /// runToWork root and starts the run animation from the event's actor data for the worker's
        /// role, or run0 if that is empty. It loads the path positions into the path follower with
        /// atPlace as its condition and records the request and this base on the worker's
        /// WorkComponent. It always returns true.
        /// </summary>
        public bool processWorkRequest(AddEntityToQueueEvent evt, List<Node<SpotNode>> path, EntityBase worker) {
            BlackboardComponent treeComponent = worker.GetComponent<BlackboardComponent>(BlackboardComponent.TypeId);
            treeComponent.blackboard.setRootTask(AIEngine.getBTree(SystemStrings.str_runToWork));

            //set run sequence
            MeshAnimationState worker_MeshAnimatorComponent = worker.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
            ni.animation.mesh.MeshAnimator m = worker_MeshAnimatorComponent.meshAnimator;
            FeatureCallbacks     wrt        = worker.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            Str              workerRole   = wrt.descriptor.getRole();
            if ( Str.isNullOrEmpty(evt.getActorData(workerRole, 0).myActorRunSequence) ) {
                m.setSequence(SystemStrings.str_run0, false);
            } else {
                m.setSequence(evt.getActorData(workerRole, 0).myActorRunSequence, false);
            }

            SpotPathState pathFollowerComponent = worker.GetComponent<SpotPathState>(SpotPathState.TypeIndex);
            pathFollowerComponent.Reset();
            pathFollowerComponent.isCompleted = true;
            m.setActive(true);
            // The condition captures worker, follower and target, so each evaluation reruns
            // atPlace against the positions at that moment.
            pathFollowerComponent.startSpot = new ConditionDelegate(() => { return atPlace(worker, pathFollowerComponent, evt.myEntity); });
            for ( int i = 0; i < path.Count; i++ ) {
                Node<SpotNode> nodeAtPath = path[i];
                pathFollowerComponent.waypoints.Add(nodeAtPath.getValue().myPosition);
                // currentNode ends as the last node that has an entity; on a path from findPath
                // the terminator has none, so that is the spot before it.
                if(nodeAtPath.getValue().myEntity != null) {
                    pathFollowerComponent.currentNode = nodeAtPath.getValue();
                }
            }

            //store the work request at the worker
            WorkComponent cp = worker.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
            cp.workRequest = evt;
            cp.workerBase = this;
            // arrived is reset to false for the new run.
            cp.arrived = false;
            cp.targetCallbacks = evt.myEntity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);

            treeComponent.blackboard.setBoolVar(SystemStrings.str_IsRunningToWork, true);
            
            GameContext.Events.fireEvent(new WorkerRunningToEntity(workerRole,evt.myEntity));
            
            return true;
        }

        /// <summary>
        /// Returns true with the target's default dot position and a zero-size Bounds when the
        /// target's descriptor has no WorkerBaseFeature under the workerBase key; atPlace then
        /// tests only a DIST-wide square around that point. Otherwise it returns false with zero
        /// outputs, and atPlace computes the position and bounds itself.
        /// </summary>
        private static bool getTargetForUnitWithoutBase(EntityBase target, out Vector2 targetPosition, out Bounds boundsTarget) {
            FeatureCallbacks tdcTarget = target.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            if ( (tdcTarget.descriptor.getFeature(SystemStrings.str_workerBase) as WorkerBaseFeature)  == null ) {
                targetPosition = DotRegistry.GetDotPosition(target, null);
                boundsTarget = default;
                // the target where to run doesn't have base
                return true;
            }
            // run to target's base
            targetPosition = Vector2.zero;
            boundsTarget = default;
            return false;
        }

        /// <summary>
        /// Looks through the hits for the part's own collider; on a match it returns true with the
        /// part's alpha test for that hit, otherwise false with result false. Only the first
        /// matching hit is tested.
        /// </summary>
        public static bool testAlphaForHit(RaycastHit[] raycastHits, BaseObject part, out bool result) {
            for ( int i = 0; i < raycastHits.Length; i++ ) {
                RaycastHit raycastHit = raycastHits[i];
                if ( raycastHit.collider != part.getCollider() ) {
                    // because the BaseObject with more than one spriteElements has more colliders and we hit more than one collider = more than one BaseObjects (and all of them are part of the unit)
                    continue;
                }
                result = part.testAlphaForHit(raycastHit);
                return true;
            }
            result = false;
            return false;
        }
        
        private static readonly Vector3 DIRECTION = new Vector3(0.0f, 0.0f, 1.0f);
        private static List<LineRenderer> _lineRenderers = new List<LineRenderer>();
        private static bool USE_GIZMO = false;
        
        /// <summary>
        /// Arrival test for a running worker. It is false while the target is dead, while more than
        /// seven waypoints remain, or while the target has an interaction dot. Otherwise a ray
        /// along +z from the worker's default dot, starting at z 0, is checked against the target's
        /// bounds parts. With no bounds parts, the worker's dot is compared with the target's box
        /// widened by DIST.
        /// </summary>
        public static bool atPlace(EntityBase worker, SpotPathState pfcWorker, EntityBase target) {
            // the target was already distroyed
            if (target.isAlive() == false) {
                return false;
            }
            
            if (worker == null) {
                throw new NullArgumentException("worker cannot be null");
            }
            if (pfcWorker == null) {
                throw new NullArgumentException("pfcWorker cannot be null");
            }
            if (target == null) {
                throw new NullArgumentException("target cannot be null");
            }

            // worker to many recalculations should be at the end of the path
            if (pfcWorker.waypoints.Count - pfcWorker.pointIndex > 7) {
                return false;
            }

            // lets wait for player to move unit to the final point
            if(DotRegistry.FindFirstDotByName(target, SystemStrings.str_interaction) != null) {
                return false;
            }
            
            TransformComponent tdcWorker = worker.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (tdcWorker == null) {
                throw new MissingComponentException("tdcWorker cannot be null");
            }
            // The worker's default dot, not its transform position, is the point tested against
            // the target.
            Vector2 workerPosition = DotRegistry.GetDotPosition(worker, null);

            TransformComponent tdcTarget = target.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (tdcTarget == null) {
                throw new MissingComponentException("tdcTarget cannot be null");
            }
            BaseObject maTarget = tdcTarget.getBaseObject();
            if ( maTarget == null ) {
                throw new MissingComponentException("maTarget cannot be null");
            }

            Vector3 targetPosition = new Vector3(workerPosition.x, workerPosition.y, 0);
            // RaycastAll returns every collider on the ray, which testAlphaForHit narrows to the
            // part being checked.
            RaycastHit[] raycastHits = Physics.RaycastAll(targetPosition, DIRECTION);
            bool isAnyBoundsPartFound = false;
            List<SequencePart> parts = maTarget.getParts();
            for ( int i = 0; i < parts.Count; i++ ) {
                BaseObject part = parts[i].mySequencePart;
                
                if ( part.PartType != PartTypeEnum.bounds ) {
                    continue;
                }

                isAnyBoundsPartFound = true;
                bool result;
                bool isAnyColliderHit = testAlphaForHit(raycastHits, part, out result);
                // Parts whose collider the ray misses are skipped; the first part whose collider
                // is hit decides the result.
                if (isAnyColliderHit) {
                    //is point within a `rectangle` with alpha > 0
                    if (result) {
                        // worker has reached the target
                        Vector2 insidePosition = tdcWorker.getPosition();
                        Vector2 outsidePosition = tdcWorker.getLastPosition();
                        // Bisects between the worker's last position (outside) and its current one
                        // (inside); a midpoint counts as inside when the ray from it hits this
                        // part's collider. Each step halves the gap, so from a gap of 1, five
                        // midpoints bring it to about 0.031, below 0.05, and the worker is snapped
                        // to the inside end.
                        while (true) {
                            Vector2 fromTo = insidePosition - outsidePosition;
                            if ( fromTo.magnitude < 0.05f ) {
                                tdcWorker.setPosition(insidePosition.x, insidePosition.y);
                                tdcWorker.applyTransform();
                                return true;
                            } else {
                                // move halfway between the two positions
                                Vector2 v = outsidePosition + fromTo / 2;
                                targetPosition = new Vector3(v.x, v.y, 0);
                                raycastHits = Physics.RaycastAll(targetPosition, DIRECTION);
                                isAnyColliderHit = testAlphaForHit(raycastHits, part, out result);
                                if (isAnyColliderHit) {
                                    insidePosition = v;
                                } else {
                                    outsidePosition = v;
                                }
                            }
                        }
                    } else {
                        // A hit collider that fails the alpha test ends the check with false, even
                        // if a later bounds part would pass.
                        return false;
                    }
                }
            }

            if ( isAnyBoundsPartFound ) {
                // the target unit has its bounds part, but the worker isn't close enough
                return false;
            }

            // the target entity has no bounds part in a skeleton
            Vector2 targetAnimatorPosition;
            Bounds boundsTarget;
            // When the target's descriptor has a worker base feature, its default-dot position
            // plus the current frame's AABB is used instead.
            if ( !getTargetForUnitWithoutBase(target, out targetAnimatorPosition, out boundsTarget) ) {
                targetAnimatorPosition = DotRegistry.GetDotPosition(target, Str.Empty);
                boundsTarget           = maTarget.calculateFrameAABB();
            }

            // Example: target point (2,3) with a zero-size box gives x in 1.92 to 2.08 and y in
            // 2.92 to 3.08.
            float minX = targetAnimatorPosition.x + boundsTarget.min.x - DIST;
            float maxX = targetAnimatorPosition.x + boundsTarget.max.x + DIST;
            float minY = targetAnimatorPosition.y + boundsTarget.min.y - DIST;
            float maxY = targetAnimatorPosition.y + boundsTarget.max.y + DIST;
            
            // Debug drawing of the tested box and the worker's point, gated by USE_GIZMO.
            if ( USE_GIZMO ) {
                drawGizmos(minX, minY, maxY, maxX, workerPosition);
            }
            
            if ( workerPosition.x >= minX &&
                 workerPosition.x <= maxX &&
                 workerPosition.y >= minY &&
                 workerPosition.y <= maxY ) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Destroys the previous gizmo lines, then draws the box as four red lines and the worker
        /// position as a short, thick yellow diagonal, so each call replaces the earlier drawing.
        /// </summary>
        private static void drawGizmos(float minX, float minY, float maxY, float maxX, Vector2 workerPosition2) {
            for ( int i = 0; i < _lineRenderers.Count; i++ ) {
                LineRenderer lineRenderer = _lineRenderers[i];
                UnityEngine.Object.Destroy(lineRenderer);
            }
            _lineRenderers.Clear();
            
            float width  = 0.02f;
            Vector3 p0 = new Vector3(minX, minY, 0);
            Vector3 p1 = new Vector3(minX, maxY, 0);
            Vector3 p2 = new Vector3(maxX, maxY, 0);
            Vector3 p3 = new Vector3(maxX, minY, 0);
            var line = DrawUtils.createLine(p0, p1, width, width);
            line.material = new Material(Shader.Find("Unlit/Color"));
            line.material.color = Color.red;
            _lineRenderers.Add(line);
            line = DrawUtils.createLine(p1, p2, width, width);
            line.material = new Material(Shader.Find("Unlit/Color"));
            line.material.color = Color.red;
            _lineRenderers.Add(line);
            line = DrawUtils.createLine(p2, p3, width, width);
            line.material = new Material(Shader.Find("Unlit/Color"));
            line.material.color = Color.red;
            _lineRenderers.Add(line);
            line = DrawUtils.createLine(p3, p0, width, width);
            line.material = new Material(Shader.Find("Unlit/Color"));
            line.material.color = Color.red;
            _lineRenderers.Add(line);
            
            Vector3 p4 = new Vector3(workerPosition2.x - 0.01f, workerPosition2.y - 0.01f, 0);
            Vector3 p5 = new Vector3(workerPosition2.x + 0.01f, workerPosition2.y + 0.01f, 0);
            line = DrawUtils.createLine(p4, p5, 0.05f, 0.05f);
            line.material = new Material(Shader.Find("Unlit/Color"));
            line.material.color = Color.yellow;
            _lineRenderers.Add(line);
        }
    
        /// <summary>
        /// Orders dots by ascending y; equal y compares as 0, and List.Sort does not keep the input
        /// order of such ties.
        /// </summary>
        private class InteractionDotsYComparer : IComparer<Dot> {
            public int Compare(Dot a, Dot b) {
                if ( a.myPosition.y < b.myPosition.y ) {
                    return -1;
                } else if ( a.myPosition.y > b.myPosition.y ) {
                    return 1;
                }
                return 0;
            }
        }
    }
}
