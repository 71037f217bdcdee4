/*
 * Shows one resource entry made of an icon, a value text, an optional progress circle, a crosshair
 * and a blue balloon over a stretchable background, and recycles these entries through a static
 * pool. getOrCreate takes an item from the stack for its icon name or builds a new one from the
 * layout file. free returns it to that stack after hiding it, stopping its tweens and cancelling
 * its progress job. Each change to the value text or progress circle calls resize and then
 * setPosition, which rebuild the background width and child positions from the values captured in
 * onCreated, so onCreated must have run first.
 */
using System.Collections.Generic;
using App.Jobs;
using Effects;
using Alignments;
using egypt.logic;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.tutorial;
using ni.manuscript;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{
    public class ResourceItem : UIWindowBase 
    {
        public ResourceItem() 
        {

        }

        /// <summary>
        /// Caches children by name and records their starting positions, scales and rotation, so
        /// later layout and show passes reset to the same values instead of building on earlier
        /// offsets. The circle's width is measured before the circle is hidden.
        /// </summary>
        protected override void onCreated()
        {
            base.onCreated();

            myBackground = getChildByName<Multiline>("ResourceItemBackground");

            myIcon = getChildByName<MeshAnimatorObject>("Icon");

            myProgressCircle = getChildByName<MeshAnimatorObject>("ProgressCircle");
            myProgressCircleWidth = myProgressCircle.getAABBSize().x;
            myProgressCircleOriginalPosition = myProgressCircle.transform.localPosition;
            myProgressCircle.setActive(false);

            myIconOriginalPosition = myIcon.transform.localPosition;

            myValue = getChildByName<TextObjectTMP>("ValueText");
            myValueOriginalPosition = myValue.transform.localPosition;

            myCrosshair = getChildByName<MeshAnimatorObject>("Crosshair");
            myCrosshairOriginalScale = myCrosshair.transform.localScale;
            myCrosshair.setActive(false);

            myBlueBalloon = getChildByName<Multiline>("BlueBalloon");
            myBlueBalloonOriginalScale = myBlueBalloon.transform.localScale;
            myBlueBalloonOriginalRotation = myBlueBalloon.transform.localRotation;
            myBlueBalloon.setActive(false);

            myBlueBalloonText = getChildByName<TextObjectTMP>("BlueBalloonText");
        }

        /// <summary>
        /// Pools are keyed by icon name only; a reused item is given the varName passed here.
        /// </summary>
        public static ResourceItem getOrCreate(Str iconName, Str varName)
        {
            // A new item loads its layout and gets its icon mesh. A pooled one already carries
            // this icon, so only its variable name and object name change, and it comes back
            // inactive, as free left it.
            Stack<ResourceItem> itemsStack = getResourceItemStack(iconName);
            if (itemsStack.Count == 0)
            {
                ResourceItem item = GameContext.Windows.createAsControl<ResourceItem>("ResourceItem");
                item.loadFromFile(str_ResourceItemPath);
                item.myIcon.setMesh(iconName);
                item.myVarName = varName;
                item.name = "ResourceItem_" + varName;
                return item;
            }

            ResourceItem pooled = itemsStack.Pop();
            pooled.myVarName = varName;
            pooled.name = "ResourceItem_" + varName;
            return pooled;
        }

        public void free()
        {
            // Pushed onto the stack for its current icon name, so a later getOrCreate with that
            // name hands it out again.
            getResourceItemStack(getIconName()).Push(this);
            setActive(false);

            myCrosshair.setActive(false);
            TweenManager.Remove(myCrosshairShowTween);
            myBlueBalloon.setActive(false);
            TweenManager.Remove(myBlueBalloonShowTweenZoom);

            myProgressCircle.setActive(false);
            // Cancelling the job stops the getter from updating an item that sits in the pool.
            GameContext.SecondaryTicker.Cancel(myProgressJob);
        }

        private static Stack<ResourceItem> getResourceItemStack(Str iconName)
        {
            // Creates and registers an empty stack the first time an icon name is seen, so callers
            // never get null.
            Stack<ResourceItem> itemStack = myResourceItemsPool.Get(iconName);
            if (itemStack == null)
            {
                itemStack = new Stack<ResourceItem>();
                myResourceItemsPool.Put(iconName, itemStack);
            }

            return itemStack;
        }

        public void setValue(string value)
        {
            myValue.setText(value, string.Empty);

            resize();
            setPosition();
        }

        public void showProgressCircle()
        {
            myProgressCircle.setActive(true);

            resize();
            setPosition();
        }

        public bool isProgressCircleActive()
        {
            return myProgressCircle != null && myProgressCircle.isActive();
        }

        public void setProgressCircleValue(float currentProgress)
        {
            // Maps progress 0..1 to one of nine frames, 0 to 8: 0.3 gives round(2.4) = 2 and 1
            // gives 8.
            myProgressCircle.setFrame((int)System.Math.Round(8 * currentProgress));

            resize();
            setPosition();
        }

        /// <summary>
        /// A null getter does nothing. Otherwise any earlier job is cancelled before the new ticker
        /// job is added, so only one job feeds setProgressCircleValue.
        /// </summary>
        public void initializeProgressCircle(FloatGetter valueGetter)
        {
            if (valueGetter != null)
            {
                GameContext.SecondaryTicker.Cancel(myProgressJob);
                myProgressJob = GameContext.SecondaryTicker.Add(50, new JobCallback(() => setProgressCircleValue(valueGetter())), "ProgressJob", true, 0);
                showProgressCircle();
            }
        }

        public Str getIconName()
        {
            return myIcon.getResName();
        }

        public Str getVarName()
        {
            return myVarName;
        }

        public float getWidth()
        {
            return myBackground.getWindowWidth();
        }

        /// <summary>
        /// The tween is built once and reset on each show, and the captured scale is restored
        /// before it is re-added so repeated shows start alike. Hiding only removes the tween.
        /// </summary>
        public void showCross(bool isVisible)
        {
            if (isVisible)
            {
                if (myCrosshairShowTween == null)
                {
                    myCrosshairShowTween = EffectFactory.ScaleXYDelayEffect(myCrosshair.transform, false, 0.5f);
                }
                myCrosshairShowTween.Reset();

                myCrosshair.transform.localScale = myCrosshairOriginalScale;
                TweenManager.Add(myCrosshairShowTween);
            }
            else
            {
                TweenManager.Remove(myCrosshairShowTween);
            }

            myCrosshair.setActive(isVisible);
        }

        public void setBlueBalloonText(string text)
        {
            myBlueBalloonText.setTextAsIs(text);

            // Part 2 of the balloon is stretched to the text width so the balloon fits its text.
            myBlueBalloon.setPartWidth(2, myBlueBalloonText.getTextWidth());
            myBlueBalloon.applyModifications();
        }

        public void showBlueBalloon(bool isVisible)
        {
            if (isVisible)
            {
                // In tutorial darken mode the balloon stays hidden whatever isVisible says; the
                // early return skips the final setActive.
                if (TutorialManager.isDarkenMode)
                {
                    TweenManager.Remove(myBlueBalloonShowTweenZoom);
                    TweenManager.Remove(myBlueBalloonShowTweenRotation);
                    myBlueBalloon.setActive(false);
                    return;
                }

                if (myBlueBalloonShowTweenZoom == null)
                {
                    myBlueBalloonShowTweenZoom = EffectFactory.ScaleXYDelayEffect(myBlueBalloon.transform, false, blueBalloonTweenDuration);
                }
                myBlueBalloonShowTweenZoom.Reset();
                myBlueBalloon.transform.localScale = myBlueBalloonOriginalScale;
                TweenManager.Add(myBlueBalloonShowTweenZoom);

                if (myBlueBalloonShowTweenRotation == null)
                {
                    Vector3 startRotation = myBlueBalloon.transform.localRotation.eulerAngles;
                    // Rotates from 10 degrees past the starting z angle back to it, e.g. from 15
                    // to 5 for a start of 5. The start is read on the first show only; later shows
                    // restore the captured rotation first.
                    myBlueBalloonShowTweenRotation = EffectFactory.RotateEulerEffect(myBlueBalloon, startRotation.z + 10, startRotation.z, blueBalloonTweenDuration, null);
                }
                myBlueBalloonShowTweenRotation.Reset();
                myBlueBalloon.transform.localRotation = myBlueBalloonOriginalRotation;
                TweenManager.Add(myBlueBalloonShowTweenRotation);
            }
            else
            {
                TweenManager.Remove(myBlueBalloonShowTweenZoom);
                TweenManager.Remove(myBlueBalloonShowTweenRotation);
            }

            myBlueBalloon.setActive(isVisible);
        }

        private void resize()
        {
            // Background part 2 spans the text, plus the circle width less 0.03 while the circle
            // is shown. The circle goes right of the text: text at x 0.1, text width 0.4 and
            // circle width 0.2 give 0.1 + 0.4 + 0.1 + 0.05 = 0.65, rounded to two digits.
            float valueWidth = myValue.getTextWidth();
            float width = valueWidth;
            if (myProgressCircle.isActive())
            {
                width += myProgressCircleWidth - 0.03f; 
            }
            myBackground.setPartWidth(2, width);
            myBackground.applyModifications();

            myProgressCircle.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(myValueOriginalPosition.x + valueWidth + myProgressCircleWidth / 2f + 0.05f, 2), myProgressCircleOriginalPosition.y, myProgressCircleOriginalPosition.z);

            // Both the TransformDataComponent and the Unity transform are set so the two stay in
            // step.
            myIcon.TransformDataComponent.setPosition(myIconOriginalPosition);
            myIcon.transform.localPosition = myIconOriginalPosition;

            myValue.TransformDataComponent.setPosition(myValueOriginalPosition);
            myValue.transform.localPosition = myValueOriginalPosition;

            Vector3 originalCrosshairPosition = myCrosshair.transform.localPosition;
            // The crosshair is centered on the new background width and keeps its current y and z.
            Vector3 resizedCrosshairPosition = new Vector3(NIMathUtils.roundXdigits(myBackground.getWindowWidth() / 2, 2), originalCrosshairPosition.y, originalCrosshairPosition.z);
            myCrosshair.TransformDataComponent.setPosition(resizedCrosshairPosition);
            myCrosshair.transform.localPosition = resizedCrosshairPosition;
        }

        private void setPosition()
        {
            // Moves the background left by half its width so the item is centered on its origin; a
            // width of 1.2 puts it at x -0.6.
            myBackground.TransformDataComponent.x = -myBackground.getWindowWidth() / 2f;
            Vector3 pos = myBackground.transform.localPosition;
            myBackground.transform.localPosition = new Vector3(-myBackground.getWindowWidth() / 2f, pos.y, pos.z);
        }

        private Str myVarName;

        private Multiline myBackground;

        private MeshAnimatorObject myIcon;
        private Vector3 myIconOriginalPosition;

        private MeshAnimatorObject myProgressCircle;
        private float myProgressCircleWidth;
        private Vector3 myProgressCircleOriginalPosition;

        private TextObjectTMP myValue;
        private Vector3 myValueOriginalPosition;

        private MeshAnimatorObject myCrosshair;
        private Tween myCrosshairShowTween;
        private Vector3 myCrosshairOriginalScale;

        private Multiline myBlueBalloon;
        private TextObjectTMP myBlueBalloonText;
        private Tween myBlueBalloonShowTweenZoom;
        private Vector3 myBlueBalloonOriginalScale;
        private Tween myBlueBalloonShowTweenRotation;
        private Quaternion myBlueBalloonOriginalRotation;

        private Job myProgressJob;

        /// <summary>
        /// Static and shared by all items, holding one stack per icon name.
        /// </summary>
        private static LookupMap<Str, Stack<ResourceItem> > myResourceItemsPool = new LookupMap<Str, Stack<ResourceItem>>();

        private static readonly Str str_ResourceItemPath = Str.create("Data/Windows/ResourceItem");

        private const float blueBalloonTweenDuration = 0.35f;
    }
}
