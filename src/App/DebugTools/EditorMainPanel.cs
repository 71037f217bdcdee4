/*
 * Builds the level editor's toolbar panel. In onCreated it finds its child controls by name,
 * restores each checkbox from SettingsStorage, and writes the value back whenever the user toggles
 * it. Some toggles are also forwarded to the editor session returned by
 * CheatCommands.GetEditorSession(). The panel owns at most one "additional" side window, which
 * LevelEditorWindow installs through SetAdditionalWindow, and tracks whether it is shown in
 * AdditionalWindowVisible, driven by the properties checkbox. LevelEditorWindow calls
 * AttachLevelEditor right after opening the panel, which creates the floating button that brings a
 * hidden panel back. The level navigation buttons offer to save pending changes before switching
 * levels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ni.ui;
using ni.game.based;
using ni.game.based.ui;
using ni.camera;
using ni.utils.str;
using ni.events;
using ni.utils;
using ni.animation;
using ni.game.gameresources.events;
using Alignments;
using App.Cheats;
using App.Editor.Checkboxes;
using App.Jobs;
using App.LevelEditor;
using Effects;
using ScreenEvents;

namespace App.DebugTools
{
    public class EditorMainPanel : ni.ui.UIWindowBase
    {
        public NIButton ExitButton;
        public NIButton SaveButton;
        public NIButton ReloadButton;
        private NIButton moveToolbarButton;
        private NIButton defaultPositionToolbarButton;
        private NICheckbox showPropertiesCheckbox;
        private NICheckbox renderingWindowCheckbox;
        private NICheckbox showTechnicalUiCheckbox;
        private NICheckbox showBorderCheckbox;
        public NICheckbox GlobalShowSpotsCheckbox;
        public NICheckbox ShowHotzoneCheckbox;
        private NIButton hideButton;
        public NICheckbox ShowObjectsInfoCheckbox;
        private NICheckbox defaultDecorCheckbox;
        private NIDropDownList categoriesDropDownList;
        /// <summary>
        /// Its contents depend on the selected category and are rebuilt by RefreshObjectsList;
        /// GetSelectedObject reads the chosen entry from here.
        /// </summary>
        private DropDownItemList objectsDropDownList;
        /// <summary>
        /// Not found by name like the other controls: it is built in AttachLevelEditor and stays
        /// null until that runs.
        /// </summary>
        private NIButton showEditorButton;
        private NIButton previousLevelButton;
        private NIButton nextLevelButton;
        private InputFieldObject levelNumberInputField;
        private LevelEditorWindow levelEditorWindow;
        /// <summary>
        /// The side window currently tied to this panel; LevelEditorWindow replaces it through
        /// SetAdditionalWindow.
        /// </summary>
        private AdditionalWindow additionalWindow;
        /// <summary>
        /// Whether the additional window should be on screen. Enable/DisableAdditionalWindow change
        /// it, and LevelEditorWindow reads it to decide whether the properties window needs
        /// updating.
        /// </summary>
        public bool AdditionalWindowVisible;

        public EditorMainPanel()
        {
        }

        /// <summary>
        /// Refills the objects list from the category selection. Index 0 is the "Spots" entry that
        /// onCreated puts first, and a value below 0 also falls to this branch, so both show spot
        /// type names. Any higher index lists the animator types registered for that category name.
        /// The item setup delegate is swapped together with the list, so spot rows and animator
        /// rows are decorated differently.
        /// </summary>
        private void RefreshObjectsList()
        {
            if (objectsDropDownList != null && categoriesDropDownList != null)
            {
                System.Collections.Generic.List<Str> objects;
                int selectedItemIndex = categoriesDropDownList.getSelectedItemIndex();
                if (selectedItemIndex <= 0)
                {
                    objects = EELevelObject.getSpotTypeNames();
                    objectsDropDownList.setOnSetupItemButtonDelegate(SetupSpotItemButton);
                }
                else
                {
                    objects = ni.animation.AnimatorRegistry.getTypesForCategory(categoriesDropDownList.getSelectedItem().String);
                    // Animator type names are sorted by Str's ordering; spot names keep the order
                    // getSpotTypeNames returns, which SetupSpotItemButton relies on.
                    objects.Sort();
                    objectsDropDownList.setOnSetupItemButtonDelegate(SetupAnimatorItemButton);
                }
                objectsDropDownList.initialize(objects);
            }
        }

        /// <summary>
        /// Installs a new side window, hiding the previous one only when it is a different object,
        /// so passing the current window again does not flicker it. Passing null just clears the
        /// slot.
        /// </summary>
        public void SetAdditionalWindow(AdditionalWindow preview)
        {
            if (additionalWindow != null && additionalWindow != preview)
                additionalWindow.hideNow();

            this.additionalWindow = preview;

            if (additionalWindow != null)
            {
                if (AdditionalWindowVisible && additionalWindow != null)
                    additionalWindow.show();

                // The saved X is reused for whichever window is installed. The default places the
                // window's right edge on the screen's right edge: with right-top x = 10 and a
                // window width of 4, x = 10 - 2 = 8.
                float num = SettingsStorage.GetFloat("AdditionalWindowPositionX", ni.camera.CameraUtils.getRightTopPoint().x - additionalWindow.getWindowSize().x / 2f);
                additionalWindow.transform.position = PositionUtils.WithX(additionalWindow.transform.position, num);
                // Writing the value back means the key exists after the first installation, so
                // later windows reuse the same column.
                SettingsStorage.SetFloat("AdditionalWindowPositionX", num, true);
            }
        }

        /// <summary>
        /// Must run once, after the panel is opened, because it creates the show-editor button and
        /// subscribes to ActionEvent; calling it again would create a second button and a second
        /// subscription.
        /// </summary>
        public void AttachLevelEditor(LevelEditorWindow preview)
        {
            this.levelEditorWindow = preview;
            this.showEditorButton = ni.game.based.BaseObject.createObject<NIButton>(null, true);
            this.showEditorButton.setSprites("Textures/editor/editor_button0");
            this.showEditorButton.applyModifications();
            this.showEditorButton.setEnabled(true);
            this.showEditorButton.setHoverable(true);
            SpriteObject spriteObject = ni.game.based.BaseObject.createObject<SpriteObject>(null, true);
            spriteObject.setSprite(ni.utils.str.Str.create("Textures/editor/plus_icon"), false);
            this.showEditorButton.addChild(spriteObject, default(Vector3), false);
            // Offsets the plus icon slightly in z from the button sprite, so the two don't sit at
            // the same depth.
            PositionUtils.SetLocalPositionZ(spriteObject.transform, -0.001f);
            // The button is parented to the level editor window rather than to this panel, so
            // hiding the panel does not hide it. It starts inactive and only appears after a
            // HIDE_EDITOR_UI action.
            this.levelEditorWindow.addChild(this.showEditorButton, default(Vector3), false);
            this.showEditorButton.setActive(false);

            if (showEditorButton != null)
                showEditorButton.addListener(OnShowEditorButtonPressed);

            this.listenEvents<ActionEvent>(OnActionEvent);
        }

        /// <summary>
        /// Restores the side window only if the properties checkbox is still checked. The checkbox
        /// already shows the right state, so Enable is called with setCheckbox false, and
        /// ShowAdditionalWindowIfEnabled then resets the window's contents.
        /// </summary>
        public void ShowPanel()
        {
            this.show();
            if (showPropertiesCheckbox.isChecked())
            {
                this.EnableAdditionalWindow(false);
                this.ShowAdditionalWindowIfEnabled();
            }
        }

        /// <summary>
        /// Hides the side window but leaves the checkbox checked, which is what lets ShowPanel
        /// bring it back.
        /// </summary>
        public void HidePanel()
        {
            this.hide();
            if (showPropertiesCheckbox.isChecked())
                this.DisableAdditionalWindow(false);
        }

        /// <summary>
        /// The order matters: the categories list is filled and its saved selection restored before
        /// RefreshObjectsList, which reads the selected index.
        /// </summary>
        protected override void onCreated()
        {
            base.onCreated();
            this.objectsDropDownList = this.getChildByName<DropDownItemList>("ObjectsDropDownList");
            this.categoriesDropDownList = this.getChildByName<NIDropDownList>("CategoriesDropDownList");
            if (this.categoriesDropDownList != null)
            {
                // "Spots" is always entry 0, ahead of the registry's non-empty categories, which
                // is the index RefreshObjectsList tests for.
                System.Collections.Generic.List<string> initializeArray = new System.Collections.Generic.List<string>() { "Spots" };
                initializeArray.AddRange(AnimatorRegistry.getNotEmptyCategories());
                this.categoriesDropDownList.initialize(initializeArray);
                // Restores the last category, defaulting to "Spots"; OnCategorySelected keeps this
                // key current.
                this.categoriesDropDownList.setSelectedItem(ni.utils.str.Str.create(SettingsStorage.Get("LastSelectedObjectCategory", "Spots")));
                this.categoriesDropDownList.setOnSelectItemDelegate(OnCategorySelected);
            }
            this.RefreshObjectsList();
            this.SaveButton = this.getChildByName<NIButton>("SaveButton");
            this.ReloadButton = this.getChildByName<NIButton>("ReloadButton");
            this.showBorderCheckbox = this.getChildByName<NICheckbox>("ShowBorderCheckbox");
            if (this.showBorderCheckbox != null)
            {
                this.showBorderCheckbox.setChecked(SettingsStorage.GetBool("ShowBorderInEditor", false));
                // Pushes the restored state to the editor session straight away, so the border
                // matches the checkbox before any click.
                CheatCommands.GetEditorSession().SetBorderVisible(this.showBorderCheckbox.isChecked());
                this.showBorderCheckbox.addListener(OnShowBorderPressed);
            }
            this.showTechnicalUiCheckbox = this.getChildByName<NICheckbox>("ShowTechnicalUICheckbox");
            if (this.showTechnicalUiCheckbox != null)
            {
                this.showTechnicalUiCheckbox.setChecked(SettingsStorage.GetBool("ShowTechnicalUI", true));
                CheatCommands.GetEditorSession().SetZoneVisible(this.showTechnicalUiCheckbox.isChecked());
                this.showTechnicalUiCheckbox.addListener(OnShowTechnicalUiPressed);
            }
            this.GlobalShowSpotsCheckbox = this.getChildByName<NICheckbox>("GlobalShowSpotsCheckbox");
            if (this.GlobalShowSpotsCheckbox != null)
            {
                this.GlobalShowSpotsCheckbox.setChecked(SettingsStorage.GetBool("GlobalShowSpotsCheckbox", true));
                this.GlobalShowSpotsCheckbox.addListener(OnGlobalShowSpotsPressed);
            }
            this.ShowHotzoneCheckbox = this.getChildByName<NICheckbox>("ShowHotzoneCheckbox");
            if (this.ShowHotzoneCheckbox != null)
            {
                this.ShowHotzoneCheckbox.setChecked(SettingsStorage.GetBool("ShowHotzoneCheckbox", false));
                this.ShowHotzoneCheckbox.addListener(OnShowHotzonePressed);
            }
            this.showPropertiesCheckbox = this.getChildByName<NICheckbox>("ShowPropertiesCheckbox");
            // Deferred to a zero-delay ticker job instead of being called here, so it runs after
            // onCreated returns. By then LevelEditorWindow.onCreated has installed the side window
            // through SetAdditionalWindowType, so enabling it can actually show that window.
            GameContext.PrimaryTicker.Add(0, new JobCallback(this.InitShowPropertiesCheckbox), "InitShowPropertiesCheckboxJob", false, 0);
            this.showPropertiesCheckbox.addListener(OnShowPropertiesPressed);
            this.renderingWindowCheckbox = this.getChildByName<NICheckbox>("RenderingWindowCheckbox");
            // Uses the same "ShowRenderingWindow" key that LevelEditorWindow reads when it opens
            // the rendering window and writes in SetRenderingWindowActive, so the checkbox and the
            // window start out in agreement.
            this.renderingWindowCheckbox.setChecked(SettingsStorage.GetBool("ShowRenderingWindow", false));
            this.renderingWindowCheckbox.addListener(OnRenderingWindowPressed);
            this.ExitButton = this.getChildByName<NIButton>("ExitButton");
            this.ShowObjectsInfoCheckbox = this.getChildByName<NICheckbox>("ShowObjectsInfoCheckbox");
            if (this.ShowObjectsInfoCheckbox != null)
            {
                this.ShowObjectsInfoCheckbox.setChecked(SettingsStorage.GetBool("ShowObjectsInfo", true));
                this.ShowObjectsInfoCheckbox.addListener(OnShowObjectsInfoPressed);
            }
            this.hideButton = this.getChildByName<NIButton>("HideButton");
            this.defaultDecorCheckbox = this.getChildByName<NICheckbox>("DefaultDecorCheckbox");
            if (this.defaultDecorCheckbox != null)
            {
                // The default decor checkbox is also initialised from a zero-delay ticker job
                // rather than inline; its listener is attached immediately.
                GameContext.PrimaryTicker.Add(0, new JobCallback(this.InitDefaultDecorCheckbox), "InitDefaultDecorCheckboxJob", false, 0);
                this.defaultDecorCheckbox.addListener(OnDefaultDecorPressed);
            }
            this.moveToolbarButton = this.getChildByName<NIButton>("MoveToolbarButton");
            if (this.moveToolbarButton != null)
                this.moveToolbarButton.addListener(OnMoveToolbarPressed);

            this.defaultPositionToolbarButton = this.getChildByName<NIButton>("DefaultPositionToolbarButton");
            if (this.defaultPositionToolbarButton != null)
                this.defaultPositionToolbarButton.addListener(OnDefaultPositionToolbarPressed);

            this.previousLevelButton = this.getChildByName<NIButton>("PreviousLevelButton");
            if (this.previousLevelButton != null)
                this.previousLevelButton.addListener(OnPreviousLevelPressed);

            this.nextLevelButton = this.getChildByName<NIButton>("NextLevelButton");
            if (this.nextLevelButton != null)
                this.nextLevelButton.addListener(OnNextLevelPressed);

            this.levelNumberInputField = this.getChildByName<InputFieldObject>("LevelNumberInputField");
            if (this.levelNumberInputField != null)
            {
                // The level number is display-only; it is filled from the current level object
                // once, at creation.
                this.levelNumberInputField.Interactable = false;
                this.levelNumberInputField.setText(LevelObject.getLevelObject().getLevelNum().ToString());
            }
            this.levelNumberInputField.setActive(false);
            this.levelNumberInputField.setActive(true);
            // Re-aligns the panel to its screen edge on every resolution change as well as once
            // now.
            this.listenEvents<ResolutionChangedEvent>(OnResolutionChanged);
            this.AlignToScreenEdge();
        }

        public Str GetSelectedObject()
        {
            return this.objectsDropDownList.getSelectedItem();
        }

        /// <summary>
        /// Picks the side by the sign of the current x: x &lt;= 0 snaps the panel's left edge to
        /// the screen's left edge, anything else snaps its right edge to the right. With
        /// left-bottom x = -10 and a width of 4, the panel centre goes to -8. OnMoveToolbarPressed
        /// flips the sign, which is how the side is switched.
        /// </summary>
        private void AlignToScreenEdge()
        {
            Vector3 position = this.transform.position;
            if (position.x <= 0f)
            {
                this.transform.position = PositionUtils.WithX(position, ni.camera.CameraUtils.getLeftBottomPoint().x + this.getWindowSize().x / 2f);
            }
            else
            {
                this.transform.position = PositionUtils.WithX(position, ni.camera.CameraUtils.getRightTopPoint().x - this.getWindowSize().x / 2f);
            }
        }

        /// <summary>
        /// Fully resets the side window (ClearAndReset), but only while it is meant to be visible.
        /// LevelEditorWindow.RefreshLayout uses this after components are folded or unfolded.
        /// </summary>
        public void ShowAdditionalWindowIfEnabled()
        {
            if (!this.AdditionalWindowVisible)
                return;

            if (this.additionalWindow != null)
            {
                this.additionalWindow.ClearAndReset();
            }
        }

        /// <summary>
        /// The lighter counterpart of ShowAdditionalWindowIfEnabled: it only calls Clear.
        /// LevelEditorWindow.UpdateRenderingState uses it.
        /// </summary>
        public void UpdateAdditionalWindow()
        {
            if (!this.AdditionalWindowVisible)
                return;

            if (this.additionalWindow != null)
            {
                this.additionalWindow.Clear();
            }
        }

        /// <summary>
        /// Showing is done once per off-to-on change, so repeated calls do not re-show the window.
        /// setCheckbox is false when the caller is the checkbox's own handler, or when the checkbox
        /// is already known to be checked.
        /// </summary>
        public void EnableAdditionalWindow(bool setCheckbox = true)
        {
            if (!this.AdditionalWindowVisible)
            {
                this.AdditionalWindowVisible = true;
                if (this.additionalWindow != null)
                {
                    this.additionalWindow.show();
                }
            }
            if (setCheckbox)
                this.showPropertiesCheckbox.setChecked(true);
        }

        /// <summary>
        /// The mirror of EnableAdditionalWindow; hideNow is used so the window disappears at once.
        /// </summary>
        public void DisableAdditionalWindow(bool setCheckbox = true)
        {
            if (this.AdditionalWindowVisible)
            {
                this.AdditionalWindowVisible = false;
                if (this.additionalWindow != null)
                {
                    this.additionalWindow.hideNow();
                }
            }
            if (setCheckbox)
                this.showPropertiesCheckbox.setChecked(false);
        }

        /// <summary>
        /// The row index doubles as the spot index, so spot rows only line up while
        /// getSpotTypeNames keeps its order.
        /// </summary>
        private void SetupSpotItemButton(int index, NIButton button)
        {
            this.objectsDropDownList.SetItemSpot(index, index);
        }

        private void SetupAnimatorItemButton(int index, NIButton button)
        {
            Str item = this.objectsDropDownList.getItem(index);
            // Each animator row shows a mesh preview of the named type at a fixed 0.24 x 0.24
            // size.
            this.objectsDropDownList.SetItemMesh(index, item, new Vector2(0.24f, 0.24f));
        }

        private void OnShowEditorButtonPressed(NIButtonBase button)
        {
            ShowPanel();
            if (showEditorButton != null)
                showEditorButton.setActive(false);
        }

        private void OnActionEvent(ActionEvent param1)
        {
            // Reacts only to the HIDE_EDITOR_UI action. The show button is placed where the hide
            // button was, so the user can click the same spot to get the panel back.
            if (param1.ACTION == "HIDE_EDITOR_UI")
            {
                if (showEditorButton != null)
                {
                    showEditorButton.transform.position = hideButton.transform.position;
                    showEditorButton.setActive(true);
                }
                HidePanel();
            }
        }

        /// <summary>
        /// Rebuilds the objects list first, then saves the category name that onCreated restores on
        /// the next start.
        /// </summary>
        private void OnCategorySelected()
        {
            this.RefreshObjectsList();
            SettingsStorage.Set("LastSelectedObjectCategory", this.categoriesDropDownList.getSelectedItem().String, true);
        }

        private void OnShowBorderPressed(NIButtonBase button)
        {
            CheatCommands.GetEditorSession().SetBorderVisible(this.showBorderCheckbox.isChecked());
            SettingsStorage.SetBool("ShowBorderInEditor", this.showBorderCheckbox.isChecked(), true);
        }

        private void OnShowTechnicalUiPressed(NIButtonBase button)
        {
            CheatCommands.GetEditorSession().SetZoneVisible(this.showTechnicalUiCheckbox.isChecked());
            SettingsStorage.SetBool("ShowTechnicalUI", this.showTechnicalUiCheckbox.isChecked(), true);
        }

        private void OnGlobalShowSpotsPressed(NIButtonBase button)
        {
            // The setting is saved before the session's HideLayers call.
            SettingsStorage.SetBool("GlobalShowSpotsCheckbox", this.GlobalShowSpotsCheckbox.isChecked(), true);
            CheatCommands.GetEditorSession().HideLayers();
        }

        /// <summary>
        /// Only persists the value; the checkbox is public, so other code can read its live state.
        /// </summary>
        private void OnShowHotzonePressed(NIButtonBase button)
        {
            SettingsStorage.SetBool("ShowHotzoneCheckbox", this.ShowHotzoneCheckbox.isChecked(), true);
        }

        /// <summary>
        /// Runs once from the ticker job queued in onCreated. The default is true, so on a first
        /// run the side window is enabled and reset.
        /// </summary>
        private void InitShowPropertiesCheckbox()
        {
            if (SettingsStorage.GetBool("ShowAdditionalWindow", true))
            {
                this.showPropertiesCheckbox.setChecked(true);
                this.EnableAdditionalWindow(false);
                ShowAdditionalWindowIfEnabled();
            }
            else
            {
                this.showPropertiesCheckbox.setChecked(false);
                this.DisableAdditionalWindow(false);
            }
        }

        /// <summary>
        /// After applying the new state, its value is stored under the key
        /// InitShowPropertiesCheckbox reads, so the choice survives a restart.
        /// </summary>
        private void OnShowPropertiesPressed(NIButtonBase button)
        {
            if (this.showPropertiesCheckbox.isChecked())
            {
                this.EnableAdditionalWindow(false);
                ShowAdditionalWindowIfEnabled();
            }
            else
            {
                this.DisableAdditionalWindow(false);
            }
            SettingsStorage.SetBool("ShowAdditionalWindow", this.showPropertiesCheckbox.isChecked(), true);
        }

        /// <summary>
        /// LevelEditorWindow both toggles the rendering window and persists the choice, so nothing
        /// is saved here.
        /// </summary>
        private void OnRenderingWindowPressed(NIButtonBase button)
        {
            this.levelEditorWindow.SetRenderingWindowActive(this.renderingWindowCheckbox.isChecked());
        }

        /// <summary>
        /// Saves only; LevelEditorWindow.OnObjectHovered reads the checkbox directly each time
        /// before showing the info popup.
        /// </summary>
        private void OnShowObjectsInfoPressed(NIButtonBase button)
        {
            SettingsStorage.SetBool("ShowObjectsInfo", this.ShowObjectsInfoCheckbox.isChecked(), true);
        }

        private void InitDefaultDecorCheckbox()
        {
            this.defaultDecorCheckbox.setChecked(SettingsStorage.GetBool("DefaultDecor", true));
        }

        private void OnDefaultDecorPressed(NIButtonBase button)
        {
            SettingsStorage.SetBool("DefaultDecor", this.defaultDecorCheckbox.isChecked(), true);
        }

        /// <summary>
        /// Mirrors the panel across x = 0 (x = 8 becomes -8), which moves it to the other side.
        /// Because AlignToScreenEdge decides by the sign of x, later resolution changes keep it on
        /// the new side.
        /// </summary>
        private void OnMoveToolbarPressed(NIButtonBase button)
        {
            Vector3 position = this.transform.position;
            this.transform.position = PositionUtils.WithX(position, -position.x);
        }

        private void OnDefaultPositionToolbarPressed(NIButtonBase button)
        {
            this.levelEditorWindow.LayoutWindows();
        }

        /// <summary>
        /// Asks before leaving only when the session is editing and can save. "Yes" saves and then
        /// moves; the closed delegate moves without saving. Without that condition, it moves to the
        /// previous level immediately.
        /// </summary>
        private static void OnPreviousLevelPressed(NIButtonBase button)
        {
            if (CheatCommands.GetEditorSession().IsEditing() && CheatCommands.GetEditorSession().canSave)
            {
                ConfirmationWindowMesh window = GameContext.Windows.openWindowWithFog<ConfirmationWindowMesh>(AppConfig2.GetConfirmationWindowPath(), WindowType.System);
                window.setFirstText("%SAVE_LEVEL_CHANGES?%");
                window.setActionButtonText("%YES_BTN%");
                window.setCancelButtonText("%NO_BTN%");
                window.setActionDelegate(SaveAndGoToPreviousLevel);
                window.setClosedDelegate(GoToPreviousLevel);
            }
            else
            {
                LevelEditor2.PreviousLevel();
            }
        }

        /// <summary>
        /// Same flow as OnPreviousLevelPressed, but toward the next level.
        /// </summary>
        private static void OnNextLevelPressed(NIButtonBase button)
        {
            if (CheatCommands.GetEditorSession().IsEditing() && CheatCommands.GetEditorSession().canSave)
            {
                ConfirmationWindowMesh window = GameContext.Windows.openWindowWithFog<ConfirmationWindowMesh>(AppConfig2.GetConfirmationWindowPath(), WindowType.System);
                window.setFirstText("%SAVE_LEVEL_CHANGES?%");
                window.setActionButtonText("%YES_BTN%");
                window.setCancelButtonText("%NO_BTN%");
                window.setActionDelegate(SaveAndGoToNextLevel);
                window.setClosedDelegate(GoToNextLevel);
            }
            else
            {
                LevelEditor2.NextLevel();
            }
        }

        private void OnResolutionChanged(ResolutionChangedEvent param1)
        {
            this.AlignToScreenEdge();
        }

        /// <summary>
        /// The level is saved before moving, so the save applies to the level being left.
        /// </summary>
        private static void SaveAndGoToPreviousLevel()
        {
            CheatCommands.GetEditorSession().SaveLevel(null);
            LevelEditor2.PreviousLevel();
        }

        private static void GoToPreviousLevel()
        {
            LevelEditor2.PreviousLevel();
        }

        /// <summary>
        /// The level is saved before LevelEditor2.NextLevel runs, for the same reason.
        /// </summary>
        private static void SaveAndGoToNextLevel()
        {
            CheatCommands.GetEditorSession().SaveLevel(null);
            LevelEditor2.NextLevel();
        }

        private static void GoToNextLevel()
        {
            LevelEditor2.NextLevel();
        }
    }
}
