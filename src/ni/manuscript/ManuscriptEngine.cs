/*
 * Keeps a static registry of Manuscript scripts. Autorun scripts go to the run list and the others
 * to a sub list, and both are also indexed by name. Engine scripts loaded from a config library
 * are kept apart and serve only as fallbacks for getScript. Each update runs every autorun script
 * of an enabled type with the frame delta. A script marked for removal is completed and dropped
 * instead of being run.
 */
using System;
using System.Collections.Generic;
using App.Jobs;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.manuscript
{
	public static class ManuscriptEngine
	{
		private static List<Manuscript> myScripts = new List<Manuscript>();
		private static Dictionary<string, Manuscript> myScriptsByName = new Dictionary<string, Manuscript>();
		private static List<Manuscript> mySubScripts = new List<Manuscript>();
		private static Dictionary<string, Manuscript> myEngineScriptsByName = new Dictionary<string, Manuscript>();
		private static List<Manuscript> myEngineScripts = new List<Manuscript>();
		private static bool myExecutionAllowed = true;
		private static readonly Str strLibPath = Str.create("Config/manuscriptEngineLibrary");
		private static HashSet<Str> myDisabledScriptTypes = new HashSet<Str>();

		/// <summary>
		/// Returns a clone, so callers never change the registered copy. The main map is checked
		/// before engine scripts, and an unknown name gives null.
		/// </summary>
		public static Manuscript getScript(string name)
		{
			Manuscript script;
			myScriptsByName.TryGetValue(name, out script);
			if (script != null)
			{
				return script.clone();
			}
			myEngineScriptsByName.TryGetValue(name, out script);
			if (script != null)
			{
				return script.clone();
			}
			return script;
		}

		public static void enableScriptsForType(Str type, bool enable)
		{
			if (enable)
			{
				myDisabledScriptTypes.Remove(type);
			}
			else
			{
				myDisabledScriptTypes.Add(type);
			}
		}

		public static bool isEnabledScriptsForType(Str type)
		{
			return !myDisabledScriptTypes.Contains(type);
		}

		/// <summary>
		/// A script whose name already exists replaces the old one in the name map, but the old
		/// script stays in its list.
		/// </summary>
		public static Manuscript addScript(Manuscript script)
		{
			if (script.isAutorun())
			{
				myScripts.Add(script);
			}
			else
			{
				mySubScripts.Add(script);
			}
			if (myScriptsByName.ContainsKey(script.getName()))
			{
				myScriptsByName[script.getName()] = script;
			}
			else
			{
				myScriptsByName.Add(script.getName(), script);
			}
			return script;
		}

		public static int getCount()
		{
			return myScripts.Count;
		}

		public static void allowExecution(bool isAllowed)
		{
			myExecutionAllowed = isAllowed;
		}

		/// <summary>
		/// Both lists are walked backwards so that RemoveAt does not skip elements. Engine scripts
		/// are left untouched.
		/// </summary>
		public static void removeScriptsByType(Str type)
		{
			for (int i = myScripts.Count - 1; i >= 0; i--)
			{
				var script = myScripts[i];
				if (script.getType() == type)
				{
					myScriptsByName.Remove(script.getName());
					myScripts.RemoveAt(i);
				}
			}
			for (int i = mySubScripts.Count - 1; i >= 0; i--)
			{
				var script = mySubScripts[i];
				if (script.getType() == type)
				{
					myScriptsByName.Remove(script.getName());
					mySubScripts.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Engine scripts and their name map survive this call.
		/// </summary>
		public static void removeAll()
		{
			myScripts.Clear();
			mySubScripts.Clear();
			myScriptsByName.Clear();
			myDisabledScriptTypes.Clear();
		}

		/// <summary>
		/// Only autorun scripts of the given type get the listener; sub-scripts do not.
		/// </summary>
		public static void addCompletedDelegateForScriptsByType(Str type, Callback completed)
		{
			for (int i = myScripts.Count - 1; i >= 0; i--)
			{
				var script = myScripts[i];
				if (script.getType() == type)
				{
					script.addCompletedListener(completed);
				}
			}
		}

		/// <summary>
		/// Nothing runs while execution is disallowed or while an editor is running. The loop goes
		/// backwards because finished scripts are removed during the pass.
		/// </summary>
		public static void update()
		{
			if (!myExecutionAllowed || GameContext.IsEditorRunning())
			{
				return;
			}
			for (int i = myScripts.Count - 1; i >= 0; i--)
			{
				var script = myScripts[i];
				// Scripts of a disabled type are skipped even when marked for removal, so they
				// stay listed until the type is enabled again.
				if (myDisabledScriptTypes.Contains(script.getType()))
				{
					continue;
				}
				if (script.isMarkedToRemove())
				{
					script.completed();
					myScripts.RemoveAt(i);
					myScriptsByName.Remove(script.getName());
				}
				else
				{
					try
					{
						// A script that throws is reported and stays in the list, and the
						// remaining scripts still run this frame.
						script.execute(Time.deltaTime);
					}
					catch (System.Exception e)
					{
						GameContext.Errors.registerException(e, string.Empty);
					}
				}
			}
		}

		public static Manuscript loadScript(JsonSerializer serializer)
		{
			if (serializer == null)
			{
				return null;
			}
			// A missing name becomes the empty string, so all nameless scripts share one key and
			// the last one added wins.
			string name = serializer.getString("name", string.Empty);
			var script = new Manuscript(name);
			script.unSerialize(serializer);
			ManuscriptEngine.addScript(script);

			return script;
		}

		/// <summary>
		/// Reads the "scenarios" array; a missing file or missing array adds nothing.
		/// </summary>
		public static void loadEngineScripts()
		{
			JsonSerializer serializer = JsonSerializer.createFromTextFile(strLibPath, false);
			if (serializer == null)
			{
				return;
			}
			var scriptsSerializer = serializer.getArray("scenarios");
			if (scriptsSerializer != null)
			{
				for (int i = 0; i < scriptsSerializer.size(); i++)
				{
					JsonSerializer scriptSerializer = scriptsSerializer.getItem(i);
					string name = scriptSerializer.getString("name", string.Empty);
					var script = new Manuscript(name);
					script.unSerialize(scriptSerializer);
					ManuscriptEngine.addEngineScript(script);
				}
			}
		}

		public static void addEngineScript(Manuscript script)
		{
			myEngineScripts.Add(script);
			if (myEngineScriptsByName.ContainsKey(script.getName()))
			{
				myEngineScriptsByName[script.getName()] = script;
			}
			else
			{
				myEngineScriptsByName.Add(script.getName(), script);
			}
		}
	}
}
