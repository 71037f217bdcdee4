/*
 * Keeps the top-right status panel in sync with the game. One ResourceAmountUpdater per resource
 * variable rewrites its text on every value change and pulses its icon. Worker busy and free
 * events refresh a free|total workers label. setPosition anchors the panel to the camera's
 * top-right and runs again on every resolution change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.camera;
using ni.events;
using ni.game.based.text;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using ni.game.based.ui;
using ni.game.based;
using ni.ui;
using Effects;
using ScreenEvents;
using App.Jobs;

namespace egypt.ui
{	
	public class LevelStatusPanel : UIWindowBase
	{
		// private var
		private List<CalcVarBase>	myVariables;
		private List<ResourceAmountUpdater> myListeners = new List<ResourceAmountUpdater> ();

		private TextObjectTMP myWorkersTextObject;
		private string globalWorkers = string.Empty;
		private Dictionary<Str, Tween> myResourceTweens = new Dictionary<Str, Tween> ();

		protected override void onCreated()
		{
			base.onCreated();
			clearHoverCollider ();
			myWorkersTextObject      = getChildByName<TextObjectTMP>("workers");
		}

		public void initialize()
		{
			myVariables = GameContext.GameLogic.getVariables(SystemStrings.str_resource);
			for (int i = 0; i < myVariables.Count; i++)
			{
				myListeners.Add(new ResourceAmountUpdater(this,
														  myVariables[i],
														  getChildByName<TextObjectTMP>(myVariables[i].getName().String),
														  getChildByName<MeshAnimatorObject>(myVariables[i].getName().String+"Icon")));
			}

			// The null checks stop repeated initialize calls from registering the worker listeners
			// twice. Busy events are filtered to the worker role; free events are not.
			if (myWorkersBusyListenerHolder == null) {
				myWorkersBusyListenerHolder = GameContext.Events.registerListener<WorkerBusyEvent>(evt => {
					if (evt.ROLE == SystemStrings.str_worker) {
						updateWorkersCount ();
					}
				});
			}
			if (myWorkersFreeListenerHolder == null) {
				myWorkersFreeListenerHolder = GameContext.Events.registerListener<WorkerFreeEvent>(evt => {
					updateWorkersCount ();
				});
			}
			updateWorkersCount ();
			setPosition();
		}

		private IListenerHolder myWorkersBusyListenerHolder;
		private IListenerHolder myWorkersFreeListenerHolder;

		/// <summary>
		/// Shows the free and total worker counts, each clamped to 0..99 and joined by "|".
		/// </summary>
		private void updateWorkersCount ()
		{
			var vfree = UnitWorkQueue.getFreeWorkersCount (SystemStrings.str_worker);
			var vtotal = UnitWorkQueue.getTotalWorkersCount (SystemStrings.str_worker);
			myWorkersTextObject.setTextAsIs(StringUtils.formatInt(Mathf.Clamp(vfree, 0, 99)) + "|" + StringUtils.formatInt(Mathf.Clamp(vtotal, 0, 99)));
		}
		protected override void onChangeScreenSize(ResolutionChangedEvent evt)
		{
			base.onChangeScreenSize(evt);
			setPosition();
		}

		/// <summary>
		/// Places the panel's centre so its right and top edges sit 0.24 and 0.15 inside the
		/// camera's max x and max y, keeping z.
		/// </summary>
		public void setPosition()
		{
			const float OFFSET_X = 0.24f;
			const float OFFSET_B = 0.15f;
			Vector3 pos = transform.localPosition;
			transform.localPosition = new Vector3(CameraUtils.getMaxX() - getWindowSize().x/2 - OFFSET_X,
												  CameraUtils.getMaxY() - getWindowSize().y/2 - OFFSET_B,
												  pos.z);
		}

		private class ResourceAmountUpdater
		{
			private TextObjectTMP myTextObject;
			private Str           varName;
			private LevelStatusPanel myPanel;
			private MeshAnimatorObject myIcon;

			public ResourceAmountUpdater(LevelStatusPanel panel, CalcVarBase calcVar, TextObjectTMP textObject, MeshAnimatorObject resIcon)
			{
				varName = calcVar.getName();
				myPanel = panel;
				myTextObject = textObject;
				myIcon = resIcon;
				calcVar.addValueListener(varListenerHolder);
				// A variable named workers takes over the panel's workers text, starting clamped
				// to 0..99; every other resource starts clamped to 0..9999.
				if (varName == Str.create("workers")) {
					myPanel.myWorkersTextObject = myTextObject;
					myTextObject.setTextAsIs(StringUtils.formatInt(Mathf.Clamp(TypeConvert.asInt(calcVar.getValue () + myPanel.globalWorkers), 0, 99)));
				} else {
					myTextObject.setTextAsIs(StringUtils.formatInt (Mathf.Clamp (TypeConvert.asInt (calcVar.getValue ()), 0, 9999)));
				}
			}

			/// <summary>
			/// Each change shows the new value clamped to 0..9999, so 12345 shows as 9999. The
			/// icon's scale tween is built once per resource name and cached in the panel; every
			/// change resets it and adds it to TweenManager again.
			/// </summary>
			public void varListenerHolder(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
			{
				if (myTextObject != null)
				{
					var textValue = Mathf.Clamp (TypeConvert.asInt (newValue), 0, 9999);
					myTextObject.setTextAsIs(StringUtils.formatInt(textValue));
				}
				if (myIcon != null)
				{
					Tween tween;
					if (!myPanel.myResourceTweens.ContainsKey (varName))
					{
						tween = EffectFactory.ScaleXYEffect (myIcon.transform, false);
						myPanel.myResourceTweens.Add (varName, tween);
					}
					else
					{
						myPanel.myResourceTweens.TryGetValue (varName, out tween);
					}
					tween.Reset ();
					TweenManager.Add (tween);
				}
			}
		}
	}
}
