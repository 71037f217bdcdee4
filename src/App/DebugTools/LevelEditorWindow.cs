/*
 * Drives the level editor as its root window. In onCreated it opens the toolbar panel and the
 * properties, rendering, layers and globals windows, attaches the panel, and restores which window
 * is the panel's "additional" window. It also wires the panel's exit, save and reload buttons to
 * static handlers. Each frame it pans the level while the left mouse button and Space are held. A
 * left click with a control key held creates the object selected in the panel, and hovering an
 * object shows an info popup after a short ticker delay. Folding, unfolding and sequence events
 * keep the side windows in sync.
 */
using System;
using UnityEngine;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using ni.events;
using ni.game.based;
using ni.animation;
using ni.camera;
using Alignments;
using App.Cheats;
using App.Editor.Checkboxes;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;
using Effects;

namespace App.DebugTools
{
    public class LevelEditorWindow : ni.ui.UIWindowBase
    {
        public static readonly Str WindowName = Str.create("LevelEditorMainWindow");

        /// <summary>
        /// Opened in onCreated before any side window, because SetAdditionalWindowType and most
        /// other methods here go through it.
        /// </summary>
        private EditorMainPanel mainPanel;
        /// <summary>
        /// Mirrors the type last passed to SetAdditionalWindowType; the update methods only reach
        /// the properties window while this is Properties.
        /// </summary>
        private AdditionalWindowType additionalWindowType;
        private InfoWindow2 objectInfoPopup;
        private DescriptorPanel propertiesWindow;
        private RenderingWindow renderingWindow;
        private LayersWindow layersWindow;
        private GlobalsWindow globalsWindow;
        /// <summary>
        /// Mouse position in world space from the previous panning frame, valid only while
        /// isDragging is true.
        /// </summary>
        private Vector2 lastDragPoint;
        private bool isDragging;
        /// <summary>
        /// The pending delayed job that shows the info popup; it is kept so a new hover can cancel
        /// it and restart the delay.
        /// </summary>
        private Job showInfoJob;

        public LevelEditorWindow()
        {
        }

        protected override void onCreated()
        {
            base.onCreated();

            // The panel is opened and attached first, because SetAdditionalWindowType below hands
            // windows to it.
            this.mainPanel = GameContext.Windows.openWindow<EditorMainPanel>(ni.utils.str.Str.create("Data/Windows/EditorMainPanel"), WindowType.SystemTopNoModal, null, false);
            this.mainPanel.AttachLevelEditor(this);

            this.propertiesWindow = GameContext.Windows.openWindow<DescriptorPanel>(ni.utils.str.Str.create("Data/Windows/EditorPropertiesWindow"), WindowType.SystemTopNoModal, null, false);
            // The side windows start hidden. SetAdditionalWindow only shows the chosen one if the
            // panel's visible flag is already set; otherwise the panel's deferred checkbox job
            // shows it later.
            this.propertiesWindow.hideNow();

            this.renderingWindow = GameContext.Windows.openWindow<RenderingWindow>(ni.utils.str.Str.create("Data/Windows/EditorRenderingWindow"), WindowType.SystemTopNoModal, null, false);
            this.renderingWindow.setActive(SettingsStorage.GetBool("ShowRenderingWindow", false));

            this.layersWindow = GameContext.Windows.openWindow<LayersWindow>(ni.utils.str.Str.create("Data/Windows/EditorLayersWindow"), WindowType.SystemTopNoModal, null, false);
            this.layersWindow.hideNow();

            this.globalsWindow = GameContext.Windows.openWindow<GlobalsWindow>(ni.utils.str.Str.create("Data/Windows/EditorGlobalsWindow"), WindowType.SystemTopNoModal, null, false);
            this.globalsWindow.hideNow();

            // -1 means no type has been saved yet, which falls back to Properties. A stored value
            // that matches no case reaches the default branch and becomes None.
            int additionalWindowType = SettingsStorage.Get("LastAdditionalWindowType", -1);
            if (additionalWindowType < 0)
            {
                SetAdditionalWindowType(AdditionalWindowType.Properties);
            }
            else
            {
                SetAdditionalWindowType((AdditionalWindowType)additionalWindowType);
            }

            this.objectInfoPopup = GameContext.Windows.openWindow<InfoWindow2>(ni.utils.str.Str.create("Data/Windows/EditorObjectInfoPopup"), WindowType.Tooltip, null, false);
            this.objectInfoPopup.hideNow();

            this.listenEvents<ni.ui.MouseClickEvent>(OnMouseClick);

            if (this.mainPanel.ExitButton != null)
                this.mainPanel.ExitButton.addListener(OnExitPressed);

            if (this.mainPanel.SaveButton != null)
                this.mainPanel.SaveButton.addListener(OnSavePressed);

            if (this.mainPanel.ReloadButton != null)
                this.mainPanel.ReloadButton.addListener(OnReloadPressed);

            this.listenEvents<ComponentFoldedEvent>(OnComponentFolded);
            this.listenEvents<ComponentUnfoldedEvent>(OnComponentUnfolded);
            this.listenEvents<SequenceChangedEvent>(OnSequenceChanged);
        }

        /// <summary>
        /// LevelEditor2.isLevelLoading is set every frame to "left button and Space held" and acts
        /// as the panning flag. The rubber band selection is off while it is set. The first frame
        /// only records the mouse point; each later frame moves the level by the world-space mouse
        /// delta, keeping its z. Example: last point (1, 2), current point (1.5, 2), so the level
        /// moves +0.5 in x. Releasing either input clears isDragging, so the next pan starts fresh.
        /// </summary>
        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();

            LevelEditor2.isLevelLoading = GameContext.Windows.isLBPressed() && GameContext.Windows.isKeyPressed(KeyCode.Space);
            if (LevelEditor2.isLevelLoading)
            {
                LevelEditor2.rubberBand.enabled = false;
                Vector2 vector = (Vector2)GameContext.MainCamera().ScreenToWorldPoint(ni.ui.WindowManager.getMousePoint());
                if (this.isDragging)
                {
                    LevelObject levelObject = LevelObject.getLevelObject();
                    if (levelObject != null)
                    {
                        Vector3 vector2 = levelObject.transform.localPosition;
                        Vector2 vector3 = vector - this.lastDragPoint;
                        levelObject.transform.localPosition = new Vector3(vector2.x + vector3.x, vector2.y + vector3.y, vector2.z);
                    }
                }
                else
                {
                    this.isDragging = true;
                }
                this.lastDragPoint = vector;
            }
            else
            {
                LevelEditor2.rubberBand.enabled = true;
                this.isDragging = false;
            }
        }

        public Str GetSelectedObject()
        {
            return this.mainPanel.GetSelectedObject();
        }

        /// <summary>
        /// Works only when the popup exists, the left button is up and the objects-info checkbox is
        /// checked. The popup is hidden first, so a null spotData simply hides it.
        /// </summary>
        public void OnObjectHovered(EntityBase spotData)
        {
            if (this.objectInfoPopup != null && !GameContext.Windows.isLBPressed() && this.mainPanel.ShowObjectsInfoCheckbox != null && this.mainPanel.ShowObjectsInfoCheckbox.isChecked())
            {
                this.objectInfoPopup.hideNow();
                if (spotData != null)
                {
                    // The text comes from the entity's serializer, and the popup is placed at the
                    // entity's transform x and y, keeping its own z.
                    this.objectInfoPopup.SetInfoText(spotData.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex).serializer.getInfo());

                    TransformComponent component = spotData.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                    this.objectInfoPopup.transform.position = new UnityEngine.Vector3(component.x, component.y, this.objectInfoPopup.transform.position.z);

                    // Any popup job still pending is cancelled, so moving between objects restarts
                    // the delay instead of stacking show jobs.
                    if (this.showInfoJob != null)
                    {
                        GameContext.PrimaryTicker.Cancel(this.showInfoJob);
                        this.showInfoJob = null;
                    }

                    // Shows the popup after a 100-unit ticker delay rather than immediately.
                    this.showInfoJob = GameContext.PrimaryTicker.Add(100, new JobCallback(this.ShowObjectInfoPopup), "ShowObjectInfoPopupJob", false, 0);
                }
            }
        }

        public void HideObjectInfo()
        {
            if (this.objectInfoPopup != null && this.objectInfoPopup.isActiveDeeply())
            {
                this.objectInfoPopup.hideNow();
            }
        }

        public AdditionalWindowType GetCurrentWindowType()
        {
            return this.additionalWindowType;
        }

        /// <summary>
        /// Used after folding or unfolding, and fully resets both the panel's side window and the
        /// rendering window.
        /// </summary>
        public void RefreshLayout()
        {
            this.mainPanel.ShowAdditionalWindowIfEnabled();
            this.renderingWindow.ClearAndReset();
        }

        /// <summary>
        /// Hands the matching window to the panel, which hides the previous one. The argument's raw
        /// int is saved, so onCreated restores the same choice next time.
        /// </summary>
        public void SetAdditionalWindowType(AdditionalWindowType windowType)
        {
            switch (windowType)
            {
                case AdditionalWindowType.Properties:
                    this.mainPanel.SetAdditionalWindow(this.propertiesWindow);
                    this.additionalWindowType = AdditionalWindowType.Properties;
                    break;
                case AdditionalWindowType.Layers:
                    this.mainPanel.SetAdditionalWindow(this.layersWindow);
                    this.additionalWindowType = AdditionalWindowType.Layers;
                    break;
                case AdditionalWindowType.Globals:
                    this.mainPanel.SetAdditionalWindow(this.globalsWindow);
                    this.additionalWindowType = AdditionalWindowType.Globals;
                    break;
                default:
                    this.mainPanel.SetAdditionalWindow(null);
                    this.additionalWindowType = AdditionalWindowType.None;
                    break;
            }
            SettingsStorage.Set("LastAdditionalWindowType", (int)windowType, true);
        }

        /// <summary>
        /// A lighter refresh than RefreshLayout: both windows are only cleared, not reset.
        /// </summary>
        public void UpdateRenderingState()
        {
            this.mainPanel.UpdateAdditionalWindow();
            this.renderingWindow.Clear();
        }

        /// <summary>
        /// Skipped unless the side window is visible and is the properties window, since no other
        /// window has this method.
        /// </summary>
        public void updateTransformProperty()
        {
            if (this.mainPanel.AdditionalWindowVisible && this.additionalWindowType == AdditionalWindowType.Properties)
            {
                this.propertiesWindow.updateTransformProperty();
            }
        }

        public void updateDescriptorIndicators()
        {
            if (this.mainPanel.AdditionalWindowVisible && this.additionalWindowType == AdditionalWindowType.Properties)
            {
                this.propertiesWindow.updateDescriptorIndicators();
            }
        }

        /// <summary>
        /// Writes the same key the panel's rendering checkbox and onCreated read, so the state
        /// persists.
        /// </summary>
        public void SetRenderingWindowActive(bool show)
        {
            this.renderingWindow.setActive(show);
            SettingsStorage.SetBool("ShowRenderingWindow", show, true);
        }

        /// <summary>
        /// Snaps the properties, layers and globals windows to the right screen edge and resets the
        /// rendering window. The saved additional-window X is taken from the properties window's
        /// width, and SetAdditionalWindow reuses it for whichever window is installed later.
        /// </summary>
        public void LayoutWindows()
        {
            this.renderingWindow.ResetWindowPosition();
            this.propertiesWindow.transform.position = PositionUtils.WithX(this.propertiesWindow.transform.position, ni.camera.CameraUtils.getRightTopPoint().x - this.propertiesWindow.getWindowSize().x / 2f);
            this.layersWindow.transform.position = PositionUtils.WithX(this.layersWindow.transform.position, ni.camera.CameraUtils.getRightTopPoint().x - this.layersWindow.getWindowSize().x / 2f);
            this.globalsWindow.transform.position = PositionUtils.WithX(this.globalsWindow.transform.position, ni.camera.CameraUtils.getRightTopPoint().x - this.globalsWindow.getWindowSize().x / 2f);
            SettingsStorage.SetFloat("AdditionalWindowPositionX", ni.camera.CameraUtils.getRightTopPoint().x - this.propertiesWindow.getWindowSize().x / 2f, true);
        }

        /// <summary>
        /// A left click creates the selected object only when all of these hold: the mouse is not
        /// over the panel, a control key is held, and the current layer is visible and not frozen.
        /// An empty selection does nothing.
        /// </summary>
        private void OnMouseClick(ni.ui.MouseClickEvent param1)
        {
            if (param1.isLeftButtonClick && !this.mainPanel.isMouseHovered() && GameContext.Windows.isAnyControlPressed() && !CheatCommands.GetEditorSession().IsCurrentLayerFrozen() && CheatCommands.GetEditorSession().IsCurrentLayerVisible())
            {
                Str str = this.GetSelectedObject();
                if (!Str.isNullOrEmpty(str))
                {
                    CheatCommands.GetEditorSession().CreateEntityAt(str);
                    // When the created object is a spot type, the level graph is rebuilt by a
                    // zero-delay ticker job rather than inline.
                    if (EELevelObject.getSpotTypeNames().IndexOf(str) != -1)
                    {
                        GameContext.PrimaryTicker.Add(0, new JobCallback(LevelEditorWindow.BuildGraph), "BuildGraphJob", false, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Asks first only when the session is editing and can save. "Yes" saves and then restarts;
        /// the closed delegate restarts without saving. Otherwise it restarts the editor and
        /// replays the level through the boot manager immediately.
        /// </summary>
        private static void OnExitPressed(NIButtonBase button)
        {
            if (CheatCommands.GetEditorSession().IsEditing() && CheatCommands.GetEditorSession().canSave)
            {
                ConfirmationWindowMesh window = GameContext.Windows.openWindowWithFog<ConfirmationWindowMesh>(AppConfig2.GetConfirmationWindowPath(), WindowType.System);
                window.setFirstText("%SAVE_LEVEL_CHANGES?%");
                window.setActionButtonText("%YES_BTN%");
                window.setCancelButtonText("%NO_BTN%");
                window.setActionDelegate(SaveAndRestartLevel);
                window.setClosedDelegate(RestartLevel);
            }
            else
            {
                CheatCommands.GetEditorSession().RestartEditor();
                GameContext.BootManager().replayLevel();
            }
        }

        /// <summary>
        /// Saves and replays through the session when canSave is true; otherwise it only opens an
        /// information window with fixed head and body text.
        /// </summary>
        private static void OnSavePressed(NIButtonBase button)
        {
            if (CheatCommands.GetEditorSession().canSave)
            {
                CheatCommands.GetEditorSession().SaveLevel(null);
                CheatCommands.GetEditorSession().ReplayLevel();
            }
            else
            {
                InfoWindow window = GameContext.Windows.openWindowWithFog<InfoWindow>(AppConfig2.GetInfoWindowPath(), WindowType.System);
                window.setHeadText("\u0423\u0440\u043E\u0432\u0435\u043D\u044C \u043D\u0435 \u043C\u043E\u0436\u0435\u0442 \u0431\u044B\u0442\u044C \u0441\u043E\u0445\u0440\u0430\u043D\u0435\u043D!");
                window.setInfoText("\u041D\u0435\u043E\u0431\u0445\u043E\u0434\u0438\u043C\u043E \u043F\u0435\u0440\u0435\u0437\u0430\u0433\u0440\u0443\u0437\u0438\u0442\u044C \u0443\u0440\u043E\u0432\u0435\u043D\u044C \u0438\u043B\u0438 \u0437\u0430\u043D\u043E\u0432\u043E \u0437\u0430\u0439\u0442\u0438 \u0432 \u0440\u0435\u0434\u0430\u043A\u0442\u043E\u0440");
            }
        }

        /// <summary>
        /// Always asks. Only the "yes" action is wired: it destroys the captured dialog itself
        /// before replaying, and closing the dialog any other way leaves the level as it is.
        /// </summary>
        private static void OnReloadPressed(NIButtonBase button)
        {
            ConfirmationWindowMesh window = GameContext.Windows.openWindowWithFog<ConfirmationWindowMesh>(AppConfig2.GetConfirmationWindowPath(), WindowType.System);
            window.setFirstText("%RELOAD_LEVEL?%");
            window.setActionButtonText("%YES_BTN%");
            window.setCancelButtonText("%NO_BTN%");
            window.setActionDelegate(delegate
            {
                window.destroy();
                CheatCommands.GetEditorSession().ReplayLevel();
            });
        }

        /// <summary>
        /// Folding and unfolding a component both lead to a full layout refresh.
        /// </summary>
        private void OnComponentFolded(ComponentFoldedEvent param1)
        {
            this.RefreshLayout();
        }

        private void OnComponentUnfolded(ComponentUnfoldedEvent param1)
        {
            this.RefreshLayout();
        }

        /// <summary>
        /// A sequence change only refreshes the descriptor indicators, and only when the properties
        /// window is the visible side window.
        /// </summary>
        private void OnSequenceChanged(SequenceChangedEvent param1)
        {
            this.updateDescriptorIndicators();
        }

        /// <summary>
        /// Target of the delayed job from OnObjectHovered.
        /// </summary>
        private void ShowObjectInfoPopup()
        {
            if (this.objectInfoPopup != null)
            {
                this.objectInfoPopup.showNow();
            }
        }

        /// <summary>
        /// Assumes the current level object is an EELevelObject; the cast throws an
        /// InvalidCastException otherwise.
        /// </summary>
        private static void BuildGraph()
        {
            EELevelObject eELevelObject = (EELevelObject)LevelObject.getLevelObject();
            eELevelObject.buildGraph();
        }

        /// <summary>
        /// Saves before restarting, so the save runs while the edited level is still loaded.
        /// </summary>
        private static void SaveAndRestartLevel()
        {
            CheatCommands.GetEditorSession().SaveLevel(null);
            CheatCommands.GetEditorSession().RestartEditor();
            GameContext.BootManager().replayLevel();
        }

        private static void RestartLevel()
        {
            CheatCommands.GetEditorSession().RestartEditor();
            GameContext.BootManager().replayLevel();
        }
    }
}
