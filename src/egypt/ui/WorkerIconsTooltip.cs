/*
 * Shows a row of worker head icons for a count, backed by a pool of icon objects that only grows.
 * setIconsCount grows the pool if needed. Up to AppConfig.MaxWorkerIconsToShow it shows one
 * centered icon per worker; above that it shows a single icon with an x-count text.
 * setDefaultMeshName only affects icons created after it is called, because growPool applies it at
 * creation.
 */
using App.Jobs;
using Alignments;
using egypt.logic;
using egypt.ui;
using ni.game.based;
using ni.game.based.text;
using ni.game.tutorial;
using ni.manuscript;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{
    public class WorkerIconsTooltip : UIWindowBase
    {
        public WorkerIconsTooltip()
        {

        }

        protected override void onCreated()
        {
            myIconsContainer = this.getChildByName<NIContainer>("IconsContainer");
            myWorkersAmountText = getChildByName<TextObjectTMP>("WorkersAmountText");
            myWorkersAmountText.setActive(false);
        }

        public void setIconsCount(int iconsCount)
        {
            // Zero or negative counts hide the whole container and leave the icons and text as
            // they were.
            if (iconsCount <= 0)
            {
                myIconsContainer.setActive(false);
                return;
            }

            myIconsContainer.setActive(true);
            
            if (iconsCount > myIcons.Count)
            {
                growPool(iconsCount);
            }

            Vector3 pos = myIconsContainer.transform.localPosition;

            int shownIconsCount = 1;
            // Up to the limit the row is centered: three icons with xOffset 0.24 put the container
            // at -0.36. Above it, one icon and text such as x12 are shown, with the container at
            // -0.32.
            if (iconsCount <= AppConfig.MaxWorkerIconsToShow)
            {
                shownIconsCount = iconsCount;
                myWorkersAmountText.setActive(false);
                myIconsContainer.transform.localPosition = new Vector3(-shownIconsCount * xOffset / 2f, pos.y, pos.z);
            }
            else
            {
                myWorkersAmountText.setTextAsIs("x" + iconsCount);
                if (TutorialManager.isDarkenMode)
                {
                    myWorkersAmountText.darkenText(true);
                }
                myWorkersAmountText.setActive(true);
                myIconsContainer.transform.localPosition = new Vector3(-0.32f, pos.y, pos.z);
            }

            // Icons past the shown count are hidden; in tutorial darken mode the visible ones are
            // darkened.
            for (int i = 0; i < myIcons.Count; ++i)
            {
                bool visible = i < shownIconsCount;
                myIcons[i].setActive(visible);
                if (visible && TutorialManager.isDarkenMode)
                {
                    myIcons[i].setDarken();
                }
            }
        }

        public void setDefaultMeshName(Str meshName)
        {
            myDefaultMeshName = meshName;
        }

        public void setIconMesh(int index, Str meshName)
        {
            // Grows the pool so that index exists, e.g. index 4 on a pool of 2 creates icons 2 to
            // 4.
            if (myIcons.Count <= index)
            {
                growPool(index + 1);
            }
            myIcons[index].setMesh(meshName);
        }

        public void growPool(int size)
        {
            for (int i = myIcons.Count; i < size; ++i)
            {
                // Each new icon starts hidden with the default mesh and is placed at i * xOffset
                // inside the container.
                MeshAnimatorObject worker = BaseObject.createObject<MeshAnimatorObject>(null, true);
                worker.name = "WorkerHead";
                worker.setMesh(myDefaultMeshName);
                worker.setActive(false);
                myIcons.Add(worker);
                myIconsContainer.addChild(worker, new Vector3(i * xOffset, 0f, 0f));
            }
        }

        public static WorkerIconsTooltip getWorkerIconsTooltip()
        {
            WorkerIconsTooltip tooltip = GameContext.Windows.createAsControl<WorkerIconsTooltip>("WorkerIconsTooltip");
            tooltip.loadFromFile(strWorkerIconsTooltipPath);

            // The tooltip is added as a root child after its layout is loaded.
            GameContext.AddRootChild(tooltip);

            return tooltip;
        }

        private NIContainer myIconsContainer;
        private TextObjectTMP myWorkersAmountText;

        private static readonly Str strWorkerIconsTooltipPath = Str.create("Data/Windows/WorkerIconsTooltip");

        /// <summary>
        /// Spacing between icon positions, 0.24.
        /// </summary>
        private static float xOffset = 0.22f + 0.02f;

        private Str myDefaultMeshName = EgyptStrings.str_zombiinbase;
        private System.Collections.Generic.List<MeshAnimatorObject> myIcons = new System.Collections.Generic.List<MeshAnimatorObject>();
    }
}
