/*
 * Plays a sound for an entity once, a set number of times, or as a loop remembered under a label.
 * loadFromJson reads one path plus an optional list of alternative paths, and soundPath picks from
 * that list when it has entries. processAudioSource does the playing. A count of zero or less
 * starts a loop and stores its AudioSource in the entity's WorkDataComponent under the label;
 * stopAudioSource later looks it up there to stop it.
 */
namespace ni.game.logic.actions
{
	using System;
	using Alignments;
	using App.Cheats;
	using App.Editor.Events;
	using App.Jobs;
	using ni.events;
	using ni.game.based;
	using ni.game.logic.features;
	using ni.utils.math;
	using ni.utils.str;
	using Serialization.Values;
	using UnityEngine;
	/// <summary>
	/// 
	/// Action для Sound
	/// 
	/// </summary>
	public class PlaySoundAction : ActionBase
	{
		string mySoundPath;
		public Str mySoundLabel;
		public int mySoundDelayBetweenSounds;
		public int mySoundCount = 1;
		public bool mySoundDuringAction;
		/// <summary>
		/// Alternative paths; when the list is non-empty, each read of soundPath picks one of them
		/// at random.
		/// </summary>
		readonly ActionList<string> mySoundPathOptions = new ActionList<string> (8);

		public PlaySoundAction () :  base()
		{}

		public string soundPath
		{
			get{
				if (mySoundPathOptions.GetCount() > 0) {
					int index = NIMathUtils.randomNormal (0, mySoundPathOptions.GetCount());
					return mySoundPathOptions.GetAt(index);
				} else {
					return mySoundPath;
				}
			}
			set{
				mySoundPath = value;
			}
		}

		public override ActionBase createInstance ()
		{
			// Copying through the soundPath property stores one random pick, not the option list,
			// in the new instance.
			return new PlaySoundAction () {
				 soundPath = soundPath,
					mySoundLabel = mySoundLabel,
					mySoundDelayBetweenSounds = mySoundDelayBetweenSounds,
					mySoundCount = mySoundCount,
					mySoundDuringAction = mySoundDuringAction
				};
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			mySoundLabel = actionJson.getStr ("soundLabel", Str.create("loopSound"));
			mySoundPath = actionJson.getString ("playSound", string.Empty);
			var randomOptions = actionJson.getArray("randomSoundPathOptions");
			if (randomOptions != null) {
				for(int arrayIndex = 0; arrayIndex < randomOptions.size(); arrayIndex++)
				{
					var arrayElement = randomOptions.getItem(arrayIndex);
					// Each array item is an object whose playSound key holds the path.
					mySoundPathOptions.Add(arrayElement.getString ("playSound", string.Empty));
				}
			}
			mySoundDelayBetweenSounds = actionJson.getInt ("soundDelayBetween", 0);
			mySoundCount = actionJson.getInt ("soundCount", 1);
			mySoundDuringAction = actionJson.getBool ("soundDuringAction", false);
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);

			if (checkAllConditions (entity)) {
				PlaySoundAction.processAudioSource (entity, soundPath, mySoundCount, mySoundDelayBetweenSounds, mySoundLabel);
			}

			complete ();
		}

		public static void stopAudioSource(EntityBase entity, Str soundLabel)
		{
			WorkDataComponent component = entity.GetComponent<WorkDataComponent> (WorkDataComponent.TypeId);
			AudioSource oldSoundSource = component.data.Get(soundLabel) as AudioSource;
			if (oldSoundSource != null) {
				GameContext.SceneRouter.stopSoundLoop (oldSoundSource);
			}
		}

		public static void processAudioSource(EntityBase entity, string soundPath, int count , int delayBetweenSounds, Str soundLabel)
		{
			// A count of zero or less means a loop: any loop already stored under the label is
			// stopped first, so one label holds at most one loop.
			if (count <= 0) {
				WorkDataComponent component = entity.GetComponent<WorkDataComponent> (WorkDataComponent.TypeId);
				AudioSource oldSoundSource = component.data.Get(soundLabel) as AudioSource;
				if (oldSoundSource != null) {
					GameContext.SceneRouter.stopSoundLoop (oldSoundSource);
				}
				oldSoundSource = GameContext.SceneRouter.playSound (soundPath, true, -1);
				// A failed play removes the label, so stopAudioSource won't find a stale source.
				if (oldSoundSource == null){
					component.data.Remove(soundLabel);
				} else {
					component.data.Put(soundLabel, oldSoundSource);
				}
			} else {
				// A counted sound plays once now; repeats need the clip to know its length.
				AudioSource soundSource = GameContext.SceneRouter.playSound (soundPath, false, 8);
				if (soundSource == null) {
					return;
				}
				if (soundSource.clip == null) {
					return;
				}
				float soundTime = soundSource.clip.length;
				if(count > 1)
				{
					// Repeats run count - 1 more times, each after the clip length plus the gap;
					// e.g. a 2 second clip, a gap of 500 and count 3 give two replays 2500 ms
					// apart.
					var timeJob = GameContext.PrimaryTicker.Add ((int)(soundTime * 1000f + delayBetweenSounds), new JobCallback (() => {
						GameContext.SceneRouter.playSound (soundPath, false, 8, false);
					}), "soundRepeater", true, count - 1);

					LevelObject lObject = LevelObject.getLevelObject();

					// The repeat job is cancelled when the level object is destroyed.
					lObject.addDestroyHandler (new HookHandler(()=>{GameContext.PrimaryTicker.Cancel(timeJob);}), null);
				}
			}
		}
	}
}
