/*
 * Drives the per-feature action buttons of a level menu. getOrCreate builds one button per feature
 * id from a layout file and caches it in a static dictionary, so later requests reuse it. For each
 * use, initialize binds a feature and a target entity and picks one of four states: under work,
 * below the minimum level, available, or blocked. Only available buttons poll affordability on the
 * secondary ticker. free cancels that poll, parks the button under a shared holder and restores
 * the default visuals. Hover delegates show the shared level info popup or the lock tooltip and
 * fire MenuButtonHoverEvent. All buttons share one static BuildingInfoPopup.
 */
using System.Collections.Generic;
using Alignments;
using App.Editor.Events;
using App.Jobs;
using ni.animation;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.gameresources;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.features;
using ni.ui;
using ni.ui.alignment;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using egypt.logic;

namespace egypt.ui
{
    public class MenuButtonComponent : UIWindowBase
    {
        /// <summary>
        /// Border meshes: 0 when the feature can be done now, 1 when it cannot (both set by
        /// updateButtonRes), and 2 for a fully upgraded feature.
        /// </summary>
        private static readonly Str str_dwnpnlcheck0 = Str.create("dwnpnlcheck0");
        private static readonly Str str_dwnpnlcheck1 = Str.create("dwnpnlcheck1");
        private static readonly Str str_dwnpnlcheck2 = Str.create("dwnpnlcheck2");
        /// <summary>
        /// A switch variable equal to this marks a feature at maximum upgrade; initialize shows it
        /// with a check border instead of a lock.
        /// </summary>
        private static readonly Str str_upgrade_max = Str.create("upgrade.max");

        private static readonly Str str_DataWindows_BuildingInfoPopup = Str.create("Data/Windows/BuildingInfoPopup");
        private static readonly Str str_MenuButtonComponentPath = Str.create("Data/Windows/LevelMainPanelButton");

        /// <summary>
        /// Localization keys for the lock tooltip. The first is a format string that receives the
        /// minimum level.
        /// </summary>
        private static readonly Str str_availableFromLevelKey = Str.create("%available_from_level%");
        private static readonly Str str_buttonUnavailableKey = Str.create("%button_unavailable%");
        private static readonly Str str_unavailableUnderWorkKey = Str.create("%unavailable_under_work%");

        /// <summary>
        /// Parent for freed buttons. It is created lazily by the first getOrCreate.
        /// </summary>
        private static BaseObject myMenuButtonComponentsHolder;
        /// <summary>
        /// One popup shared by every button, created by the first onCreated and then only shown and
        /// hidden.
        /// </summary>
        private static BuildingInfoPopup myBuildingInfoPopup;

        /// <summary>
        /// Icon tint offsets chosen by updateIconHSBA. Darkened states put -10 in the second
        /// component; hover raises the third by 0.3, and darkened lowers it by 0.3, unless darkened
        /// and hovered, where the third stays 0.
        /// </summary>
        private static readonly Vector4 darkHoverHSBA = new Vector4(0f, -10f, 0f, 1f);
        private static readonly Vector4 hoverHSBA = new Vector4(0f, 0f, 0.3f, 1f);
        private static readonly Vector4 darkHSBA = new Vector4(0f, -10f, -0.3f, 1f);
        /// <summary>
        /// Keyed by feature id. Entries are only added in this code, so each id maps to a single
        /// button that is reused for every later request.
        /// </summary>
        private static readonly Dictionary<int, MenuButtonComponent> myMenuButtonComponentsDictionary = new Dictionary<int, MenuButtonComponent>();

        /// <summary>
        /// Returns a new list in which every cost keeps its name and becomes an integer raised by
        /// ScienceItem3Delta; the input list is left unchanged. For example, with a delta of -10, a
        /// cost of 50 becomes 40.
        /// </summary>
        static readonly FeatureBase.CostFilterDelegate myFrescoCostFilterDelegate = (List<CalcVarBase> costList) =>
        {
            List<CalcVarBase> updatedCosts = new List<CalcVarBase>();
            for (int i = 0; i < costList.Count; ++i)
                updatedCosts.Add(new CalcVarInt(costList[i].getName(), TypeConvert.asInt(costList[i].getValue()) + AppConfig.ScienceItem3Delta));

            return updatedCosts;
        };

        /// <summary>
        /// Same transformation as the fresco filter, using ScienceItem4Delta.
        /// </summary>
        static readonly FeatureBase.CostFilterDelegate myBustCostFilterDelegate = (List<CalcVarBase> costList) =>
        {
            List<CalcVarBase> updatedCosts = new List<CalcVarBase>();
            for (int i = 0; i < costList.Count; ++i)
                updatedCosts.Add(new CalcVarInt(costList[i].getName(), TypeConvert.asInt(costList[i].getValue()) + AppConfig.ScienceItem4Delta));

            return updatedCosts;
        };

        /// <summary>
        /// Same transformation, using ScienceItem7Delta for buying a worker.
        /// </summary>
        static readonly FeatureBase.CostFilterDelegate myWorkerCostFilterDelegate = (List<CalcVarBase> costList) =>
        {
            List<CalcVarBase> updatedCosts = new List<CalcVarBase>();
            for (int i = 0; i < costList.Count; ++i)
                updatedCosts.Add(new CalcVarInt(costList[i].getName(), TypeConvert.asInt(costList[i].getValue()) + AppConfig.ScienceItem7Delta));

            return updatedCosts;
        };

        /// <summary>
        /// Starts true, is cleared by every locked or blocked branch of initialize, and is reset by
        /// free. When it is still true at the end of initialize, the affordability poll is started.
        /// </summary>
        private bool myIsNeedButtonResUpdate = true;
        /// <summary>
        /// Set by getOrCreate to the negation of repeatableInMenu. When it is true, a successful
        /// click removes the click handler, so a non-repeatable action runs once per initialize.
        /// </summary>
        private bool myDisableListeners = true;

        private NIButtonMesh myButtonMesh;
        private TextObjectTMP myButtonInfoText;
        private Multiline myButtonInfoTextBackground;
        /// <summary>
        /// The background width before any text is set. setButtonInfoText stretches from this
        /// baseline.
        /// </summary>
        private float myButtonInfoTextBackgroundOriginalWidth;
        private MeshAnimatorObject myButtonIcon;
        private TextObjectTMP myButtonText;
        private MeshAnimatorObject myButtonBorder;
        private NIButtonMesh myLockButton;

        /// <summary>
        /// When empty, hovering shows no lock tooltip. initialize sets it for locked states, and
        /// free clears it.
        /// </summary>
        private string myButtonInfoTooltipText;
        private Job myCloseJob;
        /// <summary>
        /// The poll job is cancelled in free and before each new poll decision in initialize.
        /// </summary>
        private Job myButtonResUpdater;

        private NIButtonMesh myInfoButton;

        private FeatureBase myFeature;
        /// <summary>
        /// These two flags are combined by updateIconHSBA, so darkening and hovering can change
        /// independently without overwriting each other's tint.
        /// </summary>
        private bool myIsIconDarken;
        private bool myIsIconHovered;

        private static readonly Str str_SegoeuibBoldDarkRed19_OutlineWhite = Str.create("SegoeuibBoldDarkRed19_OutlineWhite");
        private static readonly Str str_SegoeuibBoldGray19_OutlineWhite = Str.create("SegoeuibBoldGray19_OutlineWhite");

        public MenuButtonComponent()
            : base()
        {
        }

        protected override void onCreated()
        {
            // Only the first button creates the shared popup. It is attached to the root and
            // hidden immediately.
            if (myBuildingInfoPopup == null)
            {
                myBuildingInfoPopup = GameContext.Windows.openWindow<BuildingInfoPopup>(str_DataWindows_BuildingInfoPopup, WindowType.SystemTop, null, false);
                GameContext.AddRootChild(myBuildingInfoPopup);
                myBuildingInfoPopup.hideNow();
            }

            myButtonMesh = getChildByName<NIButtonMesh>("Button");
            myInfoButton = getChildByName<NIButtonMesh>("InfoButton");
            myButtonIcon = getChildByName<MeshAnimatorObject>("ButtonIcon");
            myButtonText = getChildByName<TextObjectTMP>("ButtonText");
            myButtonBorder = getChildByName<MeshAnimatorObject>("ButtonBorder");
            myLockButton = getChildByName<NIButtonMesh>("LockButton");
            // The lock overlay loses its collider and starts hidden; its tooltip is driven from
            // the main button's hover handler instead.
            myLockButton.removeCollider();
            setLockButtonActive(false);
            myButtonInfoText = getChildByName<TextObjectTMP>("ButtonInfoText");
            myButtonInfoTextBackground = getChildByName<Multiline>("ButtonInfoTextBackground");
            // The width is captured before any text changes the background, so later stretching is
            // always measured from the layout's own width.
            myButtonInfoTextBackgroundOriginalWidth = myButtonInfoTextBackground.getWindowWidth();

            // These entity components carry the name index and a fresh descriptor, which
            // initialize later fills with the feature.
            getEntity().AddComponent(GameContext.ParticlePool.CreateComponent<EntityNameIndex>());
            FeatureCallbacks controlInfo = getEntity().AddComponent<FeatureCallbacks>(GameContext.ParticlePool.CreateComponent<FeatureCallbacks>());
            controlInfo.descriptor = new GameObjectDescriptor();

            if (myButtonMesh != null)
            {
                // On every state change, the icon tint and font are refreshed, and the hover state
                // is mirrored onto the lock overlay.
                myButtonMesh.addOnSetStateDelegate((NIButtonStates previousState, NIButtonStates currentState) =>
                {
                    updateButtonIconAndButtonText();
                    updateButtonLock();
                });

                myButtonMesh.addOnHoverEnterDelegate(() =>
                {
                    // Any open popup is force-hidden first, so the one shown below replaces it.
                    hideInfoPopups(true);

                    // The feature info popup appears only for an unlocked button whose feature
                    // reports no blocked description.
                    if (!myLockButton.isActive() && Str.isNullOrEmpty(myFeature.getButtonBlockedDescription()))
                    {
                        EgyptBootManager.myLevelMainUIWindow.myEgyptLevelInfoPopup.showPopup(getEntity(), myButtonMesh.transform.position, AppConfig.MenuButtonInfoPopupShowTimeout);
                        App.Cheats.HoverContext.playHoverSound();
                    }

                    // The lock tooltip text is written into the lock button entity's name index,
                    // then shown 0.28 units above the lock button.
                    if (!string.IsNullOrEmpty(myButtonInfoTooltipText))
                    {
                        EntityNameIndex getLockHolderText = myLockButton.getEntity().GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                        getLockHolderText.TargetName = Str.create(myButtonInfoTooltipText);

                        EgyptBootManager.myLevelMainUIWindow.myEgyptLevelInfoPopup.showPopup(myLockButton.getEntity(), new Vector3(myLockButton._sys_transform.position.x, myLockButton._sys_transform.position.y + 0.28f, myLockButton._sys_transform.position.z), AppConfig.MenuButtonInfoPopupShowTimeout);
                        App.Cheats.HoverContext.playHoverSound();
                    }

                    GameContext.Events.fireEvent(new MenuButtonHoverEvent(this, true));
                });

                myButtonMesh.addOnHoverLeaveDelegate(() =>
                {
                    hideInfoPopups();
                    GameContext.Events.fireEvent(new MenuButtonHoverEvent(this, false));
                });
            }

            // The popup starts hidden when the button is first created.
            hideInfoPopups(true);
        }

        /// <summary>
        /// Appends the index to every child name, making the names unique across buttons. It must
        /// be called after onCreated, which finds the children by their original names.
        /// </summary>
        public void setIndexToChildNames(int index)
        {
            myButtonMesh.name = "Button" + index;
            myInfoButton.name = "InfoButton" + index;
            myButtonIcon.name = "ButtonIcon" + index;
            myButtonText.name = "ButtonText" + index;
            myButtonBorder.name = "ButtonBorder" + index;
            myLockButton.name = "LockButton" + index;
            myButtonInfoText.name = "ButtonInfoText" + index;
            myButtonInfoTextBackground.name = "ButtonInfoTextBackground" + index;
        }

        private void hideInfoPopups(bool forcedHide = false)
        {
            EgyptBootManager.myLevelMainUIWindow.myEgyptLevelInfoPopup.hidePopup(forcedHide, AppConfig.MenuButtonInfoPopupHideTimeout);
        }

        /// <summary>
        /// Widens part 2 of the background by whatever the text plus 0.2 padding exceeds the
        /// original width, clamped at 0. Example: a text width of 1.5 with an original width of 1.2
        /// gives 1.7 - 1.2 = 0.5. The background is then placed at the text's x minus half its new
        /// width, in both the Unity transform and the TransformDataComponent, so the two stay
        /// consistent.
        /// </summary>
        private void setButtonInfoText(string text)
        {
            myButtonInfoText.setText(text);
            float currentWidth = myButtonInfoText.getTextWidth() + 0.2f;

            myButtonInfoTextBackground.setPartWidth(2, Mathf.Max(0f, currentWidth - myButtonInfoTextBackgroundOriginalWidth));
            myButtonInfoTextBackground.applyModifications();
            var pos = myButtonInfoTextBackground.transform.localPosition;
            myButtonInfoTextBackground.transform.localPosition = new Vector3(myButtonInfoText.transform.localPosition.x - myButtonInfoTextBackground.getWindowWidth() / 2f, pos.y, pos.z);
            myButtonInfoTextBackground.TransformDataComponent.x = myButtonInfoText.TransformDataComponent.x - myButtonInfoTextBackground.getWindowWidth() / 2f;
        }

        /// <summary>
        /// Setup here runs only on the first request for an id. Later calls return the cached
        /// button with its original icon, count text and info text, and the caller still has to
        /// call initialize.
        /// </summary>
        public static MenuButtonComponent getOrCreate(FeatureBase feature)
        {
            MenuButtonComponent menuButtonComponent;
            int id = feature.id;
            if (myMenuButtonComponentsDictionary.ContainsKey(id))
            {
                menuButtonComponent = myMenuButtonComponentsDictionary[id];
            }
            else
            {
                menuButtonComponent = GameContext.Windows.createAsControl<MenuButtonComponent>("MenuButtonComponent");
                menuButtonComponent.loadFromFile(str_MenuButtonComponentPath);
                menuButtonComponent.myButtonIcon.setMesh(feature.getIconName());

                int purchasedGoodsQuantity = egypt.logic.EgyptLogicHelper.getPurchasedGoodsQuantity(feature as ActorWorkFeature);
                // A positive purchased quantity shows as, for example, "x3"; otherwise the count
                // label is hidden.
                if (purchasedGoodsQuantity > 0)
                {
                    menuButtonComponent.myButtonText.setText("x" + ni.utils.str.StringUtils.formatInt(purchasedGoodsQuantity));
                    menuButtonComponent.myButtonText.setActive(true);
                }
                else
                {
                    menuButtonComponent.myButtonText.setActive(false);
                }

                // Points the entity's animation, renderer and transform components at the icon's
                // mesh animator, so entity-side updates act on the icon.
                MeshAnimationState meshAnimatorComponent = menuButtonComponent.getEntity().AddComponent<MeshAnimationState>(GameContext.ParticlePool.CreateComponent<MeshAnimationState>());
                meshAnimatorComponent.meshAnimator = menuButtonComponent.myButtonIcon.myMeshAnimator;
                RendererHolder2 rendererHolderComponent = menuButtonComponent.getEntity().GetComponent<RendererHolder2>(RendererHolder2.TypeIndex);
                rendererHolderComponent.renderer = meshAnimatorComponent.meshAnimator.rendererHolder;
                TransformComponent positionComponent = menuButtonComponent.getEntity().GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                positionComponent.setBaseObject(menuButtonComponent.myButtonIcon.myMeshAnimator);

                menuButtonComponent.setButtonInfoText(feature.getPresentationName());
                menuButtonComponent.myDisableListeners = !feature.repeatableInMenu;

                // The button is registered before the holder check, so a second request for the
                // same id finds it.
                myMenuButtonComponentsDictionary.Add(id, menuButtonComponent);

                if (myMenuButtonComponentsHolder == null)
                {
                    myMenuButtonComponentsHolder = BaseObject.createObject<BaseObject>();
                    myMenuButtonComponentsHolder.name = "MenuButtonComponentsHolder";
                    GameContext.AddRootChild(myMenuButtonComponentsHolder);
                }
            }

            return menuButtonComponent;
        }

        /// <summary>
        /// Keeps the info label and its background in step with the component's own active state.
        /// </summary>
        protected override void onSetActive(bool isActive)
        {
            base.onSetActive(isActive);

            myButtonInfoTextBackground.setActive(isActive);
            myButtonInfoText.setActive(isActive);
        }

        /// <summary>
        /// Only the main button is enabled or disabled; the base implementation is not called.
        /// </summary>
        public override void setEnabled(bool isEnabled)
        {
            myButtonMesh.setEnabled(isEnabled);
        }

        public FeatureBase getFeature()
        {
            return myFeature;
        }

        private void setIconDarken(bool isDarken)
        {
            myIsIconDarken = isDarken;
            updateIconHSBA();
        }

        private void setIconHovered(bool isHovered)
        {
            myIsIconHovered = isHovered;
            updateIconHSBA();
        }

        /// <summary>
        /// Picks one of four tints from the two flags, falling back to the renderer default when
        /// neither is set.
        /// </summary>
        private void updateIconHSBA()
        {
            if (myIsIconDarken && myIsIconHovered)
            {
                myButtonIcon.myMeshAnimator.rendererHolder.setHSBA(darkHoverHSBA);
            }
            else if (myIsIconDarken)
            {
                myButtonIcon.myMeshAnimator.rendererHolder.setHSBA(darkHSBA);
            }
            else if (myIsIconHovered)
            {
                myButtonIcon.myMeshAnimator.rendererHolder.setHSBA(hoverHSBA);
            }
            else
            {
                myButtonIcon.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
            }
        }

        public void initializeTooltip(string tooltipText)
        {
            myButtonInfoTooltipText = tooltipText;
        }

        public void setLockButtonActive(bool isActive)
        {
            if (myLockButton != null)
            {
                myLockButton.setActive(isActive);
            }
        }

        public bool isLockButtonActive()
        {
            if (myLockButton != null)
            {
                return myLockButton.isActive();
            }

            return false;
        }

        public void free()
        {
            // The poll is cancelled first, so a parked button stops checking its old target.
            GameContext.SecondaryTicker.Cancel(myButtonResUpdater);

            // Reparenting under the holder and resetting the flags and visuals returns the button
            // to the defaults that initialize assumes, including a pending poll and a visible
            // border.
            myMenuButtonComponentsHolder.addChild(this);
            myIsNeedButtonResUpdate = true;
            setActive(false);
            setIconDarken(false);
            myButtonText.darkenText(false);
            setLockButtonActive(false);
            myInfoButton.setEnabled(true);
            initializeTooltip(string.Empty);
            myButtonBorder.setActive(true);
            removeAllListeners();
        }

        public void initialize(FeatureBase feature, Entity targetEntity, bool isTargetMarkedOrUnderConstruction)
        {
            // Each cost filter is assigned or cleared on every call. Exploring the science item
            // therefore takes effect on the next initialize, and a filter is never left over once
            // it no longer applies.
            if (feature.getPresentationName() == "%action_upgrade_fresko%")
            {
                if (EgyptLogicHelper.isScienceItemExplored(3))
                    feature.myCostFilterDelegate = myFrescoCostFilterDelegate;
                else
                    feature.myCostFilterDelegate = null;
            }

            if (feature.getPresentationName() == "%action_upgrade_bust%")
            {
                if (EgyptLogicHelper.isScienceItemExplored(4))
                    feature.myCostFilterDelegate = myBustCostFilterDelegate;
                else
                    feature.myCostFilterDelegate = null;
            }

            if (feature.getPresentationName() == "%buy_worker%")
            {
                if (EgyptLogicHelper.isScienceItemExplored(7))
                    feature.myCostFilterDelegate = myWorkerCostFilterDelegate;
                else
                    feature.myCostFilterDelegate = null;
            }
            
            
            // The feature is stored before the update calls below, because hover and poll code
            // read myFeature.
            myFeature = feature;
            App.Cheats.EntityBase entity = getEntity();
            TransformComponent positionComponent = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            positionComponent.setPosition(transform.position);

            FeatureCallbacks controlInfo = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            GameObjectDescriptor gameObjectDescriptor = controlInfo.descriptor;
            gameObjectDescriptor.addFeature(feature);
            positionComponent.setPosition(transform.position);
            gameObjectDescriptor.setName(EntityUtils.getMeshAnimatorName(targetEntity));
            gameObjectDescriptor.setLocalizedName(feature.getPresentationName());

            // Hover tint and lock state are refreshed for the newly bound feature before a state
            // branch is picked.
            updateButtonIconAndButtonText();
            updateButtonLock();

            // The branch order sets priority: work on the target wins over the level gate, which
            // wins over the switch variable. Only the under-work branch leaves the info button
            // enabled while locked.
            if (isTargetMarkedOrUnderConstruction)
            {
                setEnabled(false);
                myIsNeedButtonResUpdate = false;
                myButtonBorder.setActive(false);
                setIconDarken(true);
                myButtonText.darkenText(true);
                setLockButtonActive(true);
                myInfoButton.setEnabled(true);
                initializeTooltip(GameContext.Platform.Localize(str_unavailableUnderWorkKey));
            }
            else if ((feature.getMinLevel() > LevelObject.getLevelObject().getLevelNum()))
            {
                setEnabled(false);
                myIsNeedButtonResUpdate = false;
                myButtonBorder.setActive(false);
                setIconDarken(true);
                myButtonText.darkenText(true);
                setLockButtonActive(true);
                myInfoButton.setEnabled(false);
                // Example: with a minimum level of 5 on level 3, the localized format receives "5"
                // as its argument.
                initializeTooltip(string.Format(GameContext.Platform.Localize(str_availableFromLevelKey), StringUtils.formatInt(feature.getMinLevel())));
            }
            else if (feature.checkSwitchVar())
            {
                // On click the popup type is refreshed first. A not-enough-resources popup hides
                // with the normal timeout, and any other hides at once. The action runs only if
                // canDoActions still passes at click time.
                setListener((button) =>
                {
                    EgyptBootManager.myLevelMainUIWindow.myEgyptLevelInfoPopup.setPopupType();
                    EgyptBootManager.myLevelMainUIWindow.myEgyptLevelInfoPopup.requeueUpdate();
                    if (EgyptBootManager.myLevelMainUIWindow.myEgyptLevelInfoPopup.myType == EgyptLevelInfoPopup2.LevelInfoPopupType.NotEnoughResourcesAndWorkers)
                    {
                        EgyptBootManager.myLevelMainUIWindow.myEgyptLevelInfoPopup.hidePopup(false, AppConfig.MenuButtonInfoPopupHideTimeout);
                    }
                    else
                    {
                        EgyptBootManager.myLevelMainUIWindow.myEgyptLevelInfoPopup.hidePopup(false, 0);
                    }

                    if (feature.canDoActions(targetEntity))
                    {
                        if (myDisableListeners)
                            removeAllListeners();

                        feature.doActions(targetEntity, null);
                    }
                });

                setEnabled(true);
            }
            else
            {
                // A fully upgraded feature keeps its icon bright and shows the check border with
                // no lock. Any other blocked feature is darkened and locked.
                if (feature.getSwitchVar() == str_upgrade_max)
                {
                    setLockButtonActive(false);
                    myButtonBorder.setMesh(str_dwnpnlcheck2);
                    myInfoButton.setEnabled(true);
                }
                else
                {
                    myButtonBorder.setActive(false);
                    setIconDarken(true);
                    myButtonText.darkenText(true);
                    setLockButtonActive(true);
                    myInfoButton.setEnabled(false);
                }

                Str descr = feature.getButtonBlockedDescription();
                // The tooltip uses the feature's own blocked description when one is set, and the
                // generic unavailable text otherwise.
                initializeTooltip(GameContext.Platform.Localize(Str.isNullOrEmpty(descr) ? str_buttonUnavailableKey : descr));
                setEnabled(false);
                myIsNeedButtonResUpdate = false;
            }

            // Only active buttons poll. Any earlier job is removed first, whatever the new state,
            // so repeated initialize calls neither stack updaters nor keep one on a locked button.
            if (myButtonResUpdater != null)
                GameContext.SecondaryTicker.Cancel(myButtonResUpdater);

            if (myIsNeedButtonResUpdate)
            {
                // One immediate check gives the border its state at once. The job then repeats the
                // same check every 500 ticker units.
                updateButtonRes(targetEntity);

                myButtonResUpdater = GameContext.SecondaryTicker.Add(500, () =>
                {
                    updateButtonRes(targetEntity);
                }, "ButtonResUpdaterJob", true, 0);
            }

            // Only features with a "build." switch variable get an info button. Its listeners are
            // cleared first, so a reused button does not stack handlers.
            string switchVarName = feature.getSwitchVar().String;
            if (switchVarName.StartsWith("build."))
            {
                myInfoButton.setActive(true);
                myInfoButton.removeAllListeners();
                myInfoButton.addListener((b) =>
                {
                    App.Cheats.ClickBlocker.playSelectSound(true);
                    // Substring(6) drops the six-character prefix; for example, "build.temple"
                    // yields "temple".
                    string buildingName = switchVarName.Substring(6); // remove "build." - remaining will be the building name
                    myBuildingInfoPopup.initialize(buildingName, feature.getPresentationName());
                    myBuildingInfoPopup.showNow();
                });
            }
            else
            {
                myInfoButton.setActive(false);
            }
        }

        /// <summary>
        /// Affordability decides both the border mesh and whether the main button is clickable.
        /// </summary>
        private void updateButtonRes(Entity targetEntity)
        {
            if (myFeature.canDoActions(targetEntity))
            {
                myButtonBorder.setMesh(str_dwnpnlcheck0);
                setEnabled(true);
            }
            else
            {
                myButtonBorder.setMesh(str_dwnpnlcheck1);
                setEnabled(false);
            }
        }

        /// <summary>
        /// Hover gives a lightened icon and gray text; every other state gives the default tint and
        /// dark red text.
        /// </summary>
        private void updateButtonIconAndButtonText()
        {
            if (myButtonIcon != null)
            {
                if (myButtonMesh.getCurrentState() == NIButtonStates.hover)
                {
                    setIconHovered(true);
                    myButtonText.setFontStyle(str_SegoeuibBoldGray19_OutlineWhite);
                }
                else
                {
                    setIconHovered(false);
                    myButtonText.setFontStyle(str_SegoeuibBoldDarkRed19_OutlineWhite);
                }
            }
        }

        private void updateButtonLock()
        {
            // The lock overlay mirrors only hover versus up, and only while the main button is
            // active.
            if (myLockButton != null && myButtonMesh.isActive())
            {
                if (myButtonMesh.getCurrentState() == NIButtonStates.hover)
                {
                    myLockButton.setState(NIButtonStates.hover);
                }
                else
                {
                    myLockButton.setState(NIButtonStates.up);
                }
            }
        }

        /// <summary>
        /// Replaces any earlier click handler, so the button has at most the one passed here.
        /// </summary>
        public void setListener(NIButtonBaseMesh.onButtonPressed listener)
        {
            myButtonMesh.removeAllListeners();
            myButtonMesh.addListener(listener);
        }

        public void removeAllListeners()
        {
            myButtonMesh.removeAllListeners();
        }
    }
}
