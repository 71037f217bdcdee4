using System.Collections.Generic;
using Alignments;
using App.Cheats;
using ni.utils.str;
using UnityEngine;

namespace App.Jobs
{
	/// <summary>
	/// Plays the game's sound scenes: each is the clip at resource Sounds/&lt;name&gt; (locale
	/// folder first, then Common), played on an AudioSource of the router's own object. Looped
	/// sounds count as music and stop while music is disabled. The player's options
	/// (MUSIC_CHECKBOX_STATE, SOUND_CHECKBOX_STATE) win over the configured PlayMusic / PlaySound.
	/// </summary>
	public class SceneRouterBase
	{
		private class PlayingSound
		{
			public string name;
			public AudioSource source;
			public float startTime;
		}

		private GameObject myHolder;
		private readonly List<PlayingSound> mySounds = new List<PlayingSound>();
		private bool myMusicEnabled;
		private bool myPaused;

		public SceneRouterBase()
		{
		}

		/// <summary>
		/// Starts routing; sounds asked for before this are not played.
		/// </summary>
		public void Begin()
		{
			if (myHolder != null)
			{
				return;
			}
			myHolder = new GameObject("SceneRouter");
			UnityEngine.Object.DontDestroyOnLoad(myHolder);
			myMusicEnabled = isMusicOn();
		}

		public AudioSource playSound(Str soundPath)
		{
			return playSound(soundPath == null ? null : soundPath.String);
		}

		/// <summary>
		/// Plays the sound scene and returns its source, or null when sound is off, the clip is
		/// missing or maxInstances copies of it are already playing (maxInstances below 1 means no
		/// limit). With restart, a copy already playing is started again instead of adding one.
		/// </summary>
		public AudioSource playSound(string soundPath, bool loop = false, int maxInstances = 8, bool restart = true)
		{
			if (myHolder == null || string.IsNullOrEmpty(soundPath) || !GameContext.Stats.getBool("SOUND_CHECKBOX_STATE", AppConfig2.IsPlaySound()))
			{
				return null;
			}
			if (loop && !myMusicEnabled)
			{
				return null;
			}
			releaseFinished();
			int playing = 0;
			for (int i = 0; i < mySounds.Count; i++)
			{
				if (mySounds[i].name == soundPath)
				{
					if (restart)
					{
						return start(mySounds[i], loop);
					}
					playing++;
				}
			}
			if (maxInstances > 0 && playing >= maxInstances)
			{
				return null;
			}
			ResourceHandle<AudioClip> clip = GameContext.ProfileStore.GetResourceOrFail<AudioClip>(Str.create("Sounds/" + soundPath));
			if (clip == null)
			{
				return null;
			}
			PlayingSound sound = new PlayingSound();
			sound.name = soundPath;
			sound.source = myHolder.AddComponent<AudioSource>();
			sound.source.clip = clip.Asset();
			mySounds.Add(sound);
			return start(sound, loop);
		}

		/// <summary>
		/// Stops a sound returned by playSound (a loop, usually) and frees its source.
		/// </summary>
		public void stopSoundLoop(AudioSource source)
		{
			for (int i = mySounds.Count - 1; i >= 0; i--)
			{
				if (mySounds[i].source == source)
				{
					release(i);
				}
			}
		}

		public void stopAllSounds()
		{
			for (int i = mySounds.Count - 1; i >= 0; i--)
			{
				release(i);
			}
		}

		/// <summary>
		/// Disabling stops the music (the looped sounds) and keeps new loops from starting.
		/// </summary>
		public void enableMusic(bool enable)
		{
			myMusicEnabled = enable;
			if (enable)
			{
				return;
			}
			for (int i = mySounds.Count - 1; i >= 0; i--)
			{
				if (mySounds[i].source.loop)
				{
					release(i);
				}
			}
		}

		/// <summary>
		/// Pauses or resumes every playing sound, e.g. while the window has no focus.
		/// </summary>
		public void SetPaused(bool paused)
		{
			if (myPaused == paused)
			{
				return;
			}
			myPaused = paused;
			for (int i = 0; i < mySounds.Count; i++)
			{
				if (paused)
				{
					mySounds[i].source.Pause();
				}
				else
				{
					mySounds[i].source.UnPause();
				}
			}
		}

		/// <summary>
		/// Drops every sound at a scene change; music is enabled again as the player chose.
		/// </summary>
		public void Clear()
		{
			stopAllSounds();
			myPaused = false;
			myMusicEnabled = isMusicOn();
		}

		private static bool isMusicOn()
		{
			return GameContext.Stats.getBool("MUSIC_CHECKBOX_STATE", AppConfig2.IsPlayMusic());
		}

		private AudioSource start(PlayingSound sound, bool loop)
		{
			sound.source.loop = loop;
			sound.startTime = Time.realtimeSinceStartup;
			sound.source.Play();
			if (myPaused)
			{
				sound.source.Pause();
			}
			return sound.source;
		}

		/// <summary>
		/// Frees the sources of one-shot sounds whose clip has played to its end.
		/// </summary>
		private void releaseFinished()
		{
			float now = Time.realtimeSinceStartup;
			for (int i = mySounds.Count - 1; i >= 0; i--)
			{
				AudioSource source = mySounds[i].source;
				if (!myPaused && !source.loop && (source.clip == null || now - mySounds[i].startTime >= source.clip.length))
				{
					release(i);
				}
			}
		}

		private void release(int index)
		{
			AudioSource source = mySounds[index].source;
			mySounds.RemoveAt(index);
			source.Stop();
			UnityEngine.Object.Destroy(source);
		}
	}
}
