/*
 * Keeps a vertical column of counters for the level's special-resource variables, showing at most
 * five at a time. On level load the panel resets and attaches one updater per variable, and each
 * value change goes through setSpecialResourceComponentValue, which creates, updates or removes
 * the counter for that variable. An insertion-ordered name list and a lookup map are kept in step:
 * list order decides each counter's slot and name, and the map finds the counter. Hoverable icons
 * glow until hovered and fire a click event carrying the variable name.
 */
namespace egypt.ui {
    using System;
    using System.Collections.Generic;
    using Alignments;
    using App.Editor.Events;
    using App.Jobs;
    using Effects;
    using Serialization.Values;
    using ni.animation;
    using ni.events;
    using ni.game.based;
    using ni.game.gameresources.events;
    using ni.game.logic;
    using ni.ui;
    using ni.utils.calc;
    using ni.utils.math;
    using ni.utils.str;
    using UnityEngine;

    public partial class LevelCraftPanel : UIWindowBase {
        private static ni.utils.str.Str str_SpecialResourceComponentPath = Str.create("Data/Windows/SpecialResourceComponent");
        private static readonly Str strSpecialResources = Str.create("special.resource");
        /// <summary>
        /// Number of counters currently laid out in visible slots, at most maxDisplayed; also used
        /// as the slot index for the next new counter.
        /// </summary>
        private int currentlyDisplayed;
        private const int maxDisplayed = 5;
        /// <summary>
        /// Every counter shares this X; Y comes from getY, with stepY between neighbouring slots.
        /// </summary>
        private const float topX = -0.92f;
        private const float centerY = 0f;
        private const float stepY = 0.9f;
        /// <summary>
        /// Read when a counter is created, so changing it later only affects counters created
        /// afterwards.
        /// </summary>
        public bool isHoverableIcons;
        public bool isUseGameplayTime = true;
        private List<CalcVarBase> myVariables;
        /// <summary>
        /// Insertion order of variable names; must hold exactly the keys in
        /// mySpecialResourceComponentsMap, since the rename pass looks each one up.
        /// </summary>
        private List<Str> mySpecialResourceList = new List<Str>();
        private LookupMap<Str, SpecialResourceComponent> mySpecialResourceComponentsMap = new LookupMap<Str, SpecialResourceComponent>();
        private List<SpecialResourceAmountUpdater> myUpdaters = new List<SpecialResourceAmountUpdater>();

        public LevelCraftPanel()
            : base() {
        }

        protected override void onCreated() {
            // The listener holders are kept so the destroy handler can unregister them; a level
            // load rebuilds the updaters, and an unload resets the panel.
            IListenerHolder levelLoadedEventListenerHolder = GameContext.Events.registerListener<LevelLoadedEvent>(delegate(LevelLoadedEvent evn) {
                this.initialize();
            });
            IListenerHolder levelUnLoadedEventListenerHolder = GameContext.Events.registerListener<LevelUnLoadedEvent>(delegate(LevelUnLoadedEvent evn) {
                this._reset();
            });
            this.addDestroyHandler(delegate {
                levelLoadedEventListenerHolder.unlisten();
                levelUnLoadedEventListenerHolder.unlisten();
                this._reset();
            });
        }

        public void setSpecialResourceComponentValue(Str varName, int varValue) {
            // Zero or negative values remove the counter, and do nothing when there is none.
            if (varValue <= 0) {
                this.removeSpecialResourceComponent(varName);
                return;
            }
            SpecialResourceComponent specialResourceComponent = this.mySpecialResourceComponentsMap.Get(varName);
            if (specialResourceComponent == null) {
                specialResourceComponent = GameContext.Windows.createAsControl<SpecialResourceComponent>("SpecialResourceComponent");
                specialResourceComponent.loadFromFile(LevelCraftPanel.str_SpecialResourceComponentPath);
                specialResourceComponent.setIcon(LogicHelper.getIcon2Name(varName), this.isHoverableIcons);
                specialResourceComponent.setVarName(varName);
                this.mySpecialResourceComponentsMap.Put(varName, specialResourceComponent);
                // The name is added before getY is called, so the column is centered on a count
                // that includes this counter.
                this.mySpecialResourceList.Add(varName);
                this.addChild(specialResourceComponent, new Vector3(topX, getY(this.currentlyDisplayed)));
                // A sixth or later counter is created hidden; it is shown only when
                // updateSpecialResourceComponentsPosition finds it among the first five after a
                // removal.
                if (currentlyDisplayed < maxDisplayed) {
                    this.currentlyDisplayed++;
                    // Scale-in effect; on completion it fires an ActionEvent named after the
                    // variable, and the destroy handler removes the tween if the counter goes away
                    // first.
                    Tween tween = EffectFactory.ScaleXYDelayEffect(specialResourceComponent.transform, this.isUseGameplayTime, 0.5f);
                    tween.Reset();
                    tween.SetOnComplete(delegate { GameContext.Events.fireEvent(new ActionEvent("shown_specialResourceComponent:" + varName)); });
                    TweenManager.Add(tween);
                    specialResourceComponent.addDestroyHandler(delegate { LogicHelper.destroyTween(tween); });
                    // Re-lays out every visible counter, since adding one changes the total count
                    // and so every slot's Y.
                    this.updateSpecialResourceComponentsPosition();
                    this.updateSpecialResourceComponentsNames();
                } else {
                    specialResourceComponent.setActive(false);
                }
            }
            // Runs for new and existing counters alike, hidden ones included.
            specialResourceComponent.setValue(varValue);
        }

        /// <summary>
        /// Slot 0 is at the top and slots are stepY apart, centered on 0 over the displayed count;
        /// e.g. 3 counters give a top of (2 × 0.9) / 2 = 0.9 and Ys of 0.9, 0 and -0.9. With 7
        /// counters the count is capped at 5, giving 1.8 down to -1.8. The result is rounded to two
        /// digits.
        /// </summary>
        private float getY(int componentIndex) {
            int componentCount = this.mySpecialResourceList.Count;
            if (componentCount <= 1) {
                return centerY;
            }
            int displayedCount = Math.Min(componentCount, maxDisplayed);
            float firstComponentY = ((displayedCount - 1) * stepY) / 2;
            return NIMathUtils.roundXdigits(firstComponentY - stepY * (componentIndex), 2);
        }

        public void removeSpecialResourceComponent(Str varName) {
            SpecialResourceComponent specialResourceComponent = this.mySpecialResourceComponentsMap.Get(varName);
            // Unknown names are ignored; otherwise the entry leaves both collections before the
            // counter is destroyed, and the rest are laid out and renamed again.
            if (specialResourceComponent != null) {
                this.mySpecialResourceComponentsMap.Remove(varName);
                this.mySpecialResourceList.Remove(varName);
                specialResourceComponent.destroy();
                this.updateSpecialResourceComponentsPosition();
                this.updateSpecialResourceComponentsNames();
            }
        }

        private void updateSpecialResourceComponentsNames() {
            for (int i = 0; i < this.mySpecialResourceList.Count; i++) {
                ni.utils.str.Str name = this.mySpecialResourceList[i];
                SpecialResourceComponent component = this.mySpecialResourceComponentsMap.Get(name);
                // Names follow list order, so after a removal the remaining counters are
                // renumbered from 0.
                component.name = "SpecialResourceComponent_" + i;
            }
        }

        /// <summary>
        /// Resets the count and walks the list in order, activating and placing the first five;
        /// entries past that are left untouched, so hidden ones stay hidden.
        /// </summary>
        private void updateSpecialResourceComponentsPosition() {
            System.Collections.IEnumerator enumerator = this.mySpecialResourceList.GetEnumerator();
            this.currentlyDisplayed = 0;
            while (enumerator.MoveNext()) {
                if (currentlyDisplayed < maxDisplayed) {
                    SpecialResourceComponent specialResourceComponent = this.mySpecialResourceComponentsMap.Get((ni.utils.str.Str)enumerator.Current); 
                    specialResourceComponent.setActive(true);
                    specialResourceComponent.transform.localPosition = new Vector3(topX, getY(this.currentlyDisplayed));
                    this.currentlyDisplayed++;
                } else {
                    break;
                }
            }
        }

        public void initialize() {
            // _reset runs first; then the variables grouped under special.resource are fetched and
            // an updater is attached to each, and counters appear through the updaters' value
            // callbacks.
            this._reset();
            this.myVariables = GameContext.GameLogic.getVariables(LevelCraftPanel.strSpecialResources);
            for (int i = 0; i < this.myVariables.Count; i++) {
                this.myUpdaters.Add(new SpecialResourceAmountUpdater(this, this.myVariables[i]));
            }
        }

        /// <summary>
        /// One counter: an icon, a background and a count text, with optional hover glow and click
        /// reporting.
        /// </summary>
        private class SpecialResourceComponent : UIWindowBase {
            private static readonly UnityEngine.Vector4 hoverHSBA = new UnityEngine.Vector4(0f, 0f, 0.3f, 1f);
            private ni.game.based.text.TextObjectTMP mySpecialResourceCount;
            private ni.game.based.MeshAnimatorObject mySpecialResourceIcon;
            private ni.game.based.MeshAnimatorObject mySpecialResourceBack;
            private ni.utils.str.Str myVarName;
            private Tween myBlinkingTween1;
            private Tween myBlinkingTween2;

            public SpecialResourceComponent()
                : base() {
            }

            protected override void onCreated() {
                this.mySpecialResourceCount = this.getChildByName<ni.game.based.text.TextObjectTMP>("SpecialResourceCount");
                this.mySpecialResourceIcon = this.getChildByName<ni.game.based.MeshAnimatorObject>("SpecialResourceIcon");
                this.mySpecialResourceBack = this.getChildByName<ni.game.based.MeshAnimatorObject>("SpecialResourceBack");
                this.addDestroyHandler(delegate { this.destroyBlinkingTweens(); });
            }

            public void setVarName(ni.utils.str.Str varName) {
                this.myVarName = varName;
            }

            public void setIcon(ni.utils.str.Str resName, bool isHoverable = false) {
                this.mySpecialResourceIcon.setMesh(resName);
                // The icon's animation is stopped and its shadow hidden, so it shows as a still
                // image.
                StopHandlerComponent stopHandler = this.mySpecialResourceIcon.myMeshAnimator.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                stopHandler.SetRunning(false);
                BaseObject shadow = this.mySpecialResourceIcon.myMeshAnimator.getShadow();
                if (shadow != null) {
                    shadow.setActive(false);
                }
                if (isHoverable) {
                    // Old glow tweens are destroyed before new ones are made, so calling setIcon
                    // again does not leave earlier glows running.
                    this.destroyBlinkingTweens();
                    this.myBlinkingTween1 = EffectFactory.GlowRendererEffect(this.mySpecialResourceIcon.myMeshAnimator.rendererHolder, false);
                    this.myBlinkingTween2 = EffectFactory.GlowRendererEffect(this.mySpecialResourceBack.myMeshAnimator.rendererHolder, false);
                    TweenManager.Add(this.myBlinkingTween1);
                    TweenManager.Add(this.myBlinkingTween2);
                    this.mySpecialResourceIcon.addCollider(null);
                    this.mySpecialResourceIcon.clearOnHoverEnterDelegate();
                    // Hovering pauses both glows by taking them out of the tween manager, and
                    // applies hoverHSBA to the icon and the background.
                    this.mySpecialResourceIcon.addOnHoverEnterDelegate(delegate {
                        if (this.myBlinkingTween1 != null) {
                            TweenManager.Remove(this.myBlinkingTween1);
                        }
                        if (this.myBlinkingTween2 != null) {
                            TweenManager.Remove(this.myBlinkingTween2);
                        }
                        if (this.mySpecialResourceIcon != null) {
                            this.mySpecialResourceIcon.myMeshAnimator.rendererHolder.setHSBA(hoverHSBA);
                        }
                        if (this.mySpecialResourceBack != null) {
                            this.mySpecialResourceBack.myMeshAnimator.rendererHolder.setHSBA(hoverHSBA);
                        }
                    });
                    this.mySpecialResourceIcon.clearOnHoverLeaveDelegate();
                    // Leaving restores the default color and re-adds each glow only if the manager
                    // does not already hold it, so repeated leaves never register a tween twice.
                    this.mySpecialResourceIcon.addOnHoverLeaveDelegate(delegate {
                        if (this.mySpecialResourceIcon != null) {
                            this.mySpecialResourceIcon.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
                        }
                        if (this.mySpecialResourceBack != null) {
                            this.mySpecialResourceBack.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
                        }
                        if (this.myBlinkingTween1 != null && !TweenManager.Contains(this.myBlinkingTween1)) {
                            TweenManager.Add(this.myBlinkingTween1);
                        }
                        if (this.myBlinkingTween2 != null && !TweenManager.Contains(this.myBlinkingTween2)) {
                            TweenManager.Add(this.myBlinkingTween2);
                        }
                    });
                    this.mySpecialResourceIcon.CheckMeshAnimationSystem = false;
                    // myVarName is read when the click happens, so setVarName may be called after
                    // setIcon, as the panel does.
                    this.mySpecialResourceIcon.setLBClickListener(delegate { GameContext.Events.fireEvent<SpecialResourceIconClickEvent>(new SpecialResourceIconClickEvent(this.mySpecialResourceIcon, this.myVarName)); });
                } else {
                    this.mySpecialResourceIcon.clearHoverCollider();
                }
            }

            private void destroyBlinkingTweens() {
                LogicHelper.destroyTween(this.myBlinkingTween1);
                LogicHelper.destroyTween(this.myBlinkingTween2);
            }

            public void setValue(int value) {
                if (this.mySpecialResourceCount != null) {
                    // Shows e.g. x3; the text is hidden for a value of 1, so a single unit shows
                    // only the icon.
                    this.mySpecialResourceCount.setText("x" + ni.utils.str.StringUtils.formatInt(value), string.Empty);
                    this.mySpecialResourceCount.setActive(value > 1);
                }
            }
        }

        /// <summary>
        /// Ties one calc variable to the panel: each value change is forwarded as an int, and the
        /// guard's handler removes the listener by its id.
        /// </summary>
        private class SpecialResourceAmountUpdater : DestroyGuard {
            private ni.utils.str.Str myVarName;
            private int myVarValue;
            private LevelCraftPanel myPanel;

            public SpecialResourceAmountUpdater(LevelCraftPanel panel, CalcVarBase calcVar)
                : base(null) {
                this.myPanel = panel;
                this.myVarName = calcVar.getName();
                // The returned id is the only handle used to remove this listener later.
                ulong listenerId = calcVar.addValueListener(this.varListenerHolder);
                this.addHandler(delegate {
                    calcVar.removeValueListener(listenerId);
                });
            }

            public void varListenerHolder(CalcVarBase calcVar, IComparable oldValue, IComparable newValue) {
                this.myVarValue = TypeConvert.asInt(newValue);
                // A new value of 0 or below removes the counter through the panel.
                this.myPanel.setSpecialResourceComponentValue(this.myVarName, this.myVarValue);
            }
        }
    }

    /// <summary>
    /// Fired on a left click of a hoverable counter icon, carrying the icon object and the name of
    /// its variable.
    /// </summary>
    public class SpecialResourceIconClickEvent : ni.events.AbstractEvent {
        public ni.game.based.MeshAnimatorObject icon;
        public ni.utils.str.Str varName;
        public SpecialResourceIconClickEvent(ni.game.based.MeshAnimatorObject icon, ni.utils.str.Str varName) {
            this.icon = icon;
            this.varName = varName;
        }
    }
}
