/*
 * Shows a selector marker on game entities and keeps its animation sequence in step with whether
 * the entity can currently act. addObjectSelector builds the marker entity, then positions, scales
 * and layers it against overlapping grid objects. It also starts a scale tween on the marker and a
 * glow on the target, and registers a polling job that re-runs checkPathAndAction until the target
 * or marker dies. Markers and jobs live in two static maps keyed first by a selector name and then
 * by target entity, so separate callers can mark the same entity independently.
 * removeObjectSelector undoes one entry, and a level unload clears both maps. A separate
 * name-keyed registry of scale pairs is loaded from and saved to a JSON config file.
 */
using System;
using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using Effects;
using Modifiers;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;

namespace ni.game.logic
{
	public static class ObjectSelector
	{
		/// <summary>
		/// Selector name, then target entity, maps to the marker entity created for it;
		/// selectCheckerMap below holds the polling job for the same pair.
		/// </summary>
		static readonly LookupMap<Str, LookupMap<Entity, Entity>> selectsMap = new LookupMap<Str, LookupMap<Entity, Entity>>();
		static readonly LookupMap<Str, LookupMap<Entity, Job>> selectCheckerMap = new LookupMap<Str, LookupMap<Entity, Job>>();
		
		static ObjectSelector()
		{
			// Only the maps are cleared on unload; checker jobs stop themselves once their entity
			// or marker is no longer alive.
			GameContext.Events.registerListener<LevelUnLoadedEvent>((evt) =>
			{
				cleanUp();
			});
		}
		static void cleanUp()
		{
			selectsMap.Clear();
			selectCheckerMap.Clear();
		}
		/// <summary>
		/// Creates and stores an empty inner map on first use, so callers never get null;
		/// getSelectChecker does the same for jobs.
		/// </summary>
		static LookupMap<Entity, Entity> getSelects(Str selectorName)
		{
			LookupMap<Entity, Entity> selects = selectsMap.Get(selectorName);
			if (selects == null)
			{
				selects = new LookupMap<Entity, Entity>();
				selectsMap.Put(selectorName, selects);
			}
			return selects;
		}
		static LookupMap<Entity, Job> getSelectChecker(Str selectorName)
		{
			LookupMap<Entity, Job> selectCheckers = selectCheckerMap.Get(selectorName);
			if (selectCheckers == null)
			{
				selectCheckers = new LookupMap<Entity, Job>();
				selectCheckerMap.Put(selectorName, selectCheckers);
			}
			return selectCheckers;
		}
		/// <summary>
		/// Searches from the entity's own layer down to layer 0, newest grid entries first, for a
		/// plain grid object (one without FeatureCallbacks) with a larger z whose AABB overlaps the
		/// target's. On the first hit, z is placed just short of that object's z and stored on the
		/// blackboard. It returns false when nothing overlaps or when the entity or object is dead.
		/// </summary>
		static bool getSelectorZ(EELevelObject lo, Entity entity, BaseObject obj, out float z)
		{
			z = 0;
			if (!entity.isAlive() || !obj.isAlive()) return false;

			Bounds selfAABB = obj.calculateMaxAABB();
			LayerComponent layer = entity.GetComponent<LayerComponent>(LayerComponent.TypeIndex);
			for (int i = layer.layerNumber; i >= 0; --i)
			{
				List<Entity> gridObjects = lo.getEntities(i);
				for (int j = gridObjects.Count-1; j >= 0; --j)
				{
					Entity gridObject = gridObjects[j];
					if (!gridObject.isAlive()) continue;
					
					FeatureCallbacks callbacks = gridObject.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
					if (callbacks != null) continue;
					TransformComponent transform = gridObject.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
					if (transform == null) continue;
					
					BaseObject obj2 = transform.getBaseObject();
					if (obj2 == null || !obj2.isAlive()) continue;
					// Only objects with a strictly greater z than the target are considered.
					if (obj.transform.position.z >= obj2.transform.position.z) continue;
					if (!obj2.calculateMaxAABB().Intersects(selfAABB)) continue;
					
					// Example: target z 5, blocker z 7 gives dz 2 and z 6.999; target z 5, blocker
					// z 5.0006 gives dz 0.0006 and the midpoint z 5.0003, so z stays between the
					// two.
					float dz = obj2.transform.position.z-obj.transform.position.z;
					if (dz > 0.001)
					{
						z = obj2.transform.position.z - 0.001f;
					}
					else
					{
						z = obj2.transform.position.z - dz/2;
					}
					EntityUtils.setBlackboardValue(entity, SystemStrings.str_lastSelectorZ, z);
					return true;
				}
			}
			return false;
		}
		
		public static void addObjectSelector(Str selectorName, Entity entity, Str customSelectorResourceName = null)
		{
			LookupMap<Entity, Entity> selects = getSelects(selectorName);
			// An entity that already has a marker under this selector name is left unchanged, so
			// removeObjectSelector must run before it can be re-marked.
			if (selects.Get(entity.getEntity()) != null) return;
			MeshAnimationState ec = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
			if (ec == null) return;
			MeshAnimator objMA = ec.meshAnimator;
			MeshAnimator myMA = objMA;
			// When the animator has a shadow, frame bounds and the z search use the shadow, while
			// the glow tween still goes on the original animator.
			if (myMA.getShadow() != null) myMA = myMA.getShadow() as MeshAnimator;
			bool isSmall;
			Str sequenceName = checkPathAndAction(entity, out isSmall);
			// A null sequence means the entity should show no selector at all.
			if (sequenceName == null) return;
			EntityBase selectorEntity = null;
			// Marker precedence: a custom resource if named, else the small marker when a
			// smallSelector dot exists, else the big marker when a bigSelector dot exists, else
			// small or big by isSmall.
			if (!Str.isNullOrEmpty(customSelectorResourceName))
			{
				selectorEntity = new MeshAnimatorSerializer(customSelectorResourceName).createEntity();
			}
			EntityTagger tagger = entity.GetComponent<EntityTagger>(EntityTagger.TypeIndex);
			float dx = tagger.GetXScale();
			float dy = tagger.GetYScale();
			Dot selectorDot = DotRegistry.FindFirstDotByName(entity, SystemStrings.str_smallSelector);
			if (selectorDot == null)
			{
				selectorDot = DotRegistry.FindFirstDotByName(entity, SystemStrings.str_bigSelector);
				if (selectorDot != null && selectorEntity == null)
				{
					selectorEntity = new MeshAnimatorSerializer(SystemStrings.str_selectorMAName, sequenceName).createEntity();
				}
			}
			else
			{
				if (selectorEntity == null)
				{
					selectorEntity = new MeshAnimatorSerializer(SystemStrings.str_selectorSmallMAName, sequenceName).createEntity();
				}
				// The small-marker scale factors apply whenever a smallSelector dot exists, even
				// with a custom resource.
				dx *= AppConfig2.GetSmallSelectorScaleX();
				dy *= AppConfig2.GetSmallSelectorScaleY();
			}
			if (selectorDot == null && selectorEntity == null)
			{
				if (isSmall)
				{
					selectorEntity = new MeshAnimatorSerializer(SystemStrings.str_selectorSmallMAName, sequenceName).createEntity();
					dx *= AppConfig2.GetSmallSelectorScaleX();
					dy *= AppConfig2.GetSmallSelectorScaleY();
				}
				else
				{
					selectorEntity = new MeshAnimatorSerializer(SystemStrings.str_selectorMAName, sequenceName).createEntity();
				}
			}
			
			selects.Put(entity, selectorEntity.getEntity());
			ec = selectorEntity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
			MeshAnimator selectorMA = ec.meshAnimator;
			EELevelObject lo = (EELevelObject)LevelObject.getLevelObject();
			lo.getGridLayer().addChild(selectorMA);
			TransformComponent sob = selectorEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			TransformComponent ob2 = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			
			if (selectorDot != null)
			{
				Vector2 p = DotRegistry.ComputeDotPosition(entity, selectorDot, null, false);
				sob.x = p.x;
				sob.y = p.y;
			}
			else
			{
				// Without a dot, x matches the target. If the target frame, scaled, is taller than
				// the marker, y goes near the target's bottom: frame 0..100 at scale 1 with a
				// 40-high marker gives y = ob2.y + 0 + 16. Otherwise y is the frame's vertical
				// centre.
				Bounds ab1 = myMA.calculateFrameAABB();
				sob.x = ob2.x;
				Bounds ab2 = selectorMA.calculateFrameAABB();
				if ((ab1.max.y-ab1.min.y)*ob2.getScaleY() > ab2.max.y - ab2.min.y)
				{
					sob.y = ob2.y + ab1.min.y + (ab2.max.y - ab2.min.y) * 0.4f;
				}
				else
				{
					sob.y = ob2.y + ab1.max.y - (ab1.max.y - ab1.min.y)/2;
				}
			}
			float z;
			if (getSelectorZ(lo, entity, myMA, out z))
			{
				sob.z = z;
				sob.isFirst = false;
			}
			else
			{
				// No overlapping object was found, so the marker sits 9 above the target's z and
				// isFirst is set.
				sob.z = ob2.z + 9;
				sob.isFirst = true;
			}
			// Absolute values keep the marker unflipped when the target is mirrored with a
			// negative scale.
			sob.setScale(dx * Mathf.Abs(ob2.getScaleX()), dy * Mathf.Abs(ob2.getScaleY()));
			sob.applyTransform();
			
			Tween tween = EffectFactory.DoubleScaleEffect(selectorEntity, false);
			Tween tween2 = EffectFactory.GlowEffect(objMA, false);
			TweenManager.Add(tween);
			TweenManager.Add(tween2);
			// When the marker dies, its scale tween is destroyed, and the glow is completed and
			// destroyed only if the target is still alive; the target's own handler covers the
			// case where the target dies first.
			selectorMA.addDestroyHandler(() =>
			         {
				         tween.destroy();
				         if (objMA.isAlive())
				         {
					         tween2.Complete(false);
					         tween2.destroy();
				         }
			         });
			objMA.addDestroyHandler(() =>
			{
				tween2.Complete(false);
				tween2.destroy();
			});

			Job job = null;
			// Every 100 ticker units, the job re-evaluates the sequence; it cancels itself when
			// either side dies and removes the marker once no sequence applies.
			job = GameContext.SecondaryTicker.Add(100, () =>
			{
				if (!entity.isAlive() || selectorMA == null || !selectorMA.isAlive())
				{
					GameContext.SecondaryTicker.Cancel(job);
					return;
				}
				Str seqName = checkPathAndAction(entity, out isSmall);
				if (seqName == null)
				{
					GameContext.SecondaryTicker.Cancel(job);
					removeObjectSelector(selectorName, entity);
					return;
				}
				if (selectorMA.getCurrentSequenceName() != seqName)
				{
					// The current frame is carried over so that a sequence change does not restart
					// the animation.
					int current = selectorMA.getCurrentSequenceFrame();
					selectorMA.setSequence(seqName);
					selectorMA.setFrame(current);
				}
			}, "selectChecker", true, 0);
			getSelectChecker(selectorName).Put(entity, job);
		}
		
		/// <summary>
		/// Cancels the polling job, runs the marker's ToggleableEffect if it has one, and hands the
		/// marker back to the particle pool. Map entries are set to null rather than removed, which
		/// lets a later addObjectSelector proceed.
		/// </summary>
		public static void removeObjectSelector(Str selectorName, Entity entity)
		{
			LookupMap<Entity, Job> checkers = getSelectChecker(selectorName);
			Job job = checkers.Get(entity);
			if (job != null)
			{
				GameContext.SecondaryTicker.Cancel(job);
				checkers.Put(entity, null);
			}
			
			LookupMap<Entity, Entity> selects = getSelects(selectorName);
			Entity selectEntity = selects.Get(entity.getEntity());
			if (selectEntity != null)
			{
				selects.Put(entity.getEntity(), null);
				ToggleableEffect effect = selectEntity.GetComponent<ToggleableEffect>(ToggleableEffect.TypeIndex);
				if (effect != null)
				{
					effect.apply(selectEntity);
				}
				GameContext.ParticlePool.Release(selectEntity);
			}
		}
		
		
		/// <summary>
		/// Returns the selector sequence for the entity, or null when it must have none: dead, no
		/// FeatureCallbacks or descriptor, selector type "no", or no usable work feature. isSmall
		/// is set before any return and is true for every selector type except "big".
		/// </summary>
		static Str checkPathAndAction(EntityBase entity, out bool isSmall)
		{
			isSmall = false;
			if (!entity.isAlive()) return null;
			
			FeatureCallbacks callbacks = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
			if (callbacks == null) return null;

			if (callbacks.descriptor == null) return null;
			isSmall = callbacks.descriptor.getSelectorType() != "big";
			if (callbacks.descriptor.getSelectorType() == "no") return null;
			
			Str selectorColor = callbacks.descriptor.getSelectorColor();
			// A configured colour overrides all path and action checks: red gives idle2, green
			// gives idle0 and yellow gives idle1.
			if (!Str.isNullOrEmpty(selectorColor))
			{
				if (selectorColor == SystemStrings.str_red) return SystemStrings.str_idle2;
				if (selectorColor == SystemStrings.str_green) return SystemStrings.str_idle0;
				if (selectorColor == SystemStrings.str_yellow) return SystemStrings.str_idle1;
			}
			
			ActorWorkFeature awf = EntityUtils.getActorWorkFeature(entity);
			// Without a direct actor work feature, the features menu is scanned for exact
			// ActorWorkFeature entries unlocked at the current level and passing their switch
			// variable. The last eligible result wins, but idle0 ends the scan early. Example:
			// entries giving idle1 then idle0 return idle0. With no eligible entry the result
			// stays idle2, while an empty menu returns null.
			if (awf == null)
			{
				FeaturesMenuFeature fmf = callbacks.descriptor.getFeature(SystemStrings.str_featuresMenu) as FeaturesMenuFeature;
				if (fmf == null) return null;

				ActionList<FeatureBase> features = fmf.getFeaturesInMenu();
				if (features.IsEmpty()) return null;
				Str resultName = SystemStrings.str_idle2;
				for (int i = 0;  i < features.GetCount(); ++i)
				{
					FeatureBase fb = features.GetAt(i);
					if (fb.GetType() != typeof(ActorWorkFeature) || fb.getMinLevel() > LevelObject.getLevelObject().getLevelNum() || !fb.checkSwitchVar())
					{
						continue;
					}

					resultName = _getSelectorSequence(entity, (ActorWorkFeature) fb, isSmall);
					if (resultName == SystemStrings.str_idle0) break;
				}
				return resultName;
			}
			return _getSelectorSequence(entity, awf, isSmall);
		}

		/// <summary>
		/// idle0 means every required path is passable and actions can run, and idle1 means paths
		/// are passable but actions cannot run. Blocked paths give idle2, except that a big
		/// selector on an entity without the levelUpBoost tag, whose animator is not playing idle0,
		/// gets idle1.
		/// </summary>
		static Str _getSelectorSequence(EntityBase targetEntity, ActorWorkFeature actorWorkFeature, bool isSmall)
		{
			Str sequenceName;
			if (WorkerBaseFeature.isAllRequiredPathsPassable(targetEntity, actorWorkFeature))
			{
				if (actorWorkFeature.canDoActions())
				{
					sequenceName = SystemStrings.str_idle0;
				}
				else
				{
					sequenceName = SystemStrings.str_idle1;
				}
			}
			else
			{
				sequenceName = SystemStrings.str_idle2;
				if (!isSmall)
				{
					EntityTagger tagger = targetEntity.GetComponent<EntityTagger>(EntityTagger.TypeIndex);
					MeshAnimationState ec = targetEntity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
					if (tagger == null || tagger.tags.IndexOf(SystemStrings.str_levelUpBoost) == -1)
					{
						if (ec != null && ec.meshAnimator != null && ec.meshAnimator.getCurrentSequenceName() != SystemStrings.str_idle0)
						{
							sequenceName = SystemStrings.str_idle1;
						}
					}
				}
			}
			return sequenceName;
		}
		
		readonly static Dictionary<Str, ObjectSelectorRegistryItem> ObjectSelectorRegistryRegistry = new Dictionary<Str, ObjectSelectorRegistryItem>();
		readonly static Str strConfigObjectSelectorRegistry = Str.create("Config/objectSelectorRegistry");
		/// <summary>
		/// Rebuilds the registry from the config's objectsGlobalObjectSelector array, where missing
		/// scales default to 1. Entries with empty names are skipped, and a repeated name
		/// overwrites the earlier scales. If the file cannot be read, the registry stays empty.
		/// </summary>
		public static void loadRegistry()
		{
			ObjectSelectorRegistryRegistry.Clear();
			JsonSerializer json = JsonSerializer.createFromTextFile(strConfigObjectSelectorRegistry, false);
			if (json != null)
			{
				JsonSerializer.Array ar = json.getArray("objectsGlobalObjectSelector");
				for (int j = 0; j < ar.size(); ++j)
				{
					Str name = ar.getItem(j).getStr("name");
					float scaleX = ar.getItem(j).getFloat("scaleX", 1);
					float scaleY = ar.getItem(j).getFloat("scaleY", 1);
					
					if (!Str.isNullOrEmpty(name))
					{
						ObjectSelectorRegistryItem od = getObjectSelectorRegistryItem(name);
						od.ScaleX = scaleX;
						od.ScaleY = scaleY;
					}
				}
			}
		}

		/// <summary>
		/// Writes names in sorted order and omits default items and any scale equal to 1;
		/// loadRegistry restores those omitted values as 1, so a round trip keeps the same data.
		/// </summary>
		public static void saveRegistry()
		{
			JsonSerializer json = new JsonSerializer();
			JsonSerializer.Array ors = json.addArray("objectsGlobalObjectSelector");
			List<Str> names = new List<Str>(ObjectSelectorRegistryRegistry.Keys);
			names.Sort();
			for (int i = 0; i < names.Count; ++i)
			{
				ObjectSelectorRegistryItem od = getObjectSelectorRegistryItem(names[i]);
				if (!od.isDefault())
				{
					JsonSerializer item = ors.addItem();
					item.add("name", names[i]);
					
					if (od.ScaleX != 1) item.add("scaleX", od.ScaleX);
					if (od.ScaleY != 1) item.add("scaleY", od.ScaleY);
				}
			}
			
			string fileName = "Assets/Resources/Common/Config/objectSelectorRegistry.txt";
			TextFile f = new TextFile(fileName);
			f.writeAllContent(json.serialize());
		}
		
		/// <summary>
		/// Lookups create and store a default item for unknown names, so reading a name also
		/// registers it; saveRegistry still skips such items while they stay at default.
		/// </summary>
		public static ObjectSelectorRegistryItem getObjectSelectorRegistryItem(Str name)
		{
			ObjectSelectorRegistryItem od;
			ObjectSelectorRegistryRegistry.TryGetValue(name, out od);
			if (od == null)
			{
				od = new ObjectSelectorRegistryItem();
				ObjectSelectorRegistryRegistry.Add(name, od);
			}
			return od;
		}
	}
	
	public class ObjectSelectorRegistryItem
	{
		public float ScaleX = 1;
		public float ScaleY = 1;
		
		/// <summary>
		/// Exact float comparison: any value other than precisely 1 counts as customised and gets
		/// saved.
		/// </summary>
		public bool isDefault()
		{
			return ScaleX == 1 && ScaleY == 1;
		}

		public void setDefault()
		{
			ScaleX = 1;
			ScaleY = 1;
		}
	}
}
