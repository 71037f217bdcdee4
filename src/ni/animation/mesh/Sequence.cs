/*
 * Holds one animation sequence: its frames, frame rate, speed factor, linked main/in/out
 * sequences, end-of-animation callbacks and a flat list of key frames tagged by frame number and
 * part. Setting a link or callback also pushes the value to every non-null entry of myCameras. Key
 * frames are read by filtering into a list the caller supplies. Removing the key frames of one
 * frame re-sorts the rest by frame number and resets each of them.
 */
using ni.utils.str;
using ni.game.based;
using Alignments;
using App.Jobs;

namespace ni.animation.mesh
{
    public class Sequence
    {
        public int myIndex;
        public int myFPS;
        public Frame[] myFrames;
        public ActionList<Sequence> myCameras;
        public float mySpeedCoeff = 1f;
        private Sequence myInSequence;
        private Sequence myOutSequence;
        private ConditionDelegate myEndOfAnimation;
        private Callback myEndOfAnimationHook;
		public ActionList<KeyFrame> myKeyFrames;
		public int myFramesCountForComposite;
		public Str myMainSequenceName;
        private Sequence myMainSequence;

		public Sequence mainSequence
		{
			get { return myMainSequence; }
			// Unlike the other setters, this writes each camera's field directly, so the value
			// reaches only direct children and not their own cameras.
			set { myMainSequence = value;
				if (myCameras != null)
				{
					for (int i = 0; i < myCameras.GetCount(); ++i)
					{
						if(myCameras[i] != null)
							myCameras[i].myMainSequence = value;
					}
				}
			}
		}

		public Sequence inSequence
		{
			get { return myInSequence; }
			// Goes through each camera's property setter, so the value spreads recursively through
			// nested camera lists; outSequence and both callbacks below work the same way.
			set { myInSequence = value;
				if (myCameras != null)
				{
					for (int i = 0; i < myCameras.GetCount(); ++i)
					{
						if(myCameras[i] != null)
							myCameras[i].inSequence = value;
					}
				}
			}
		}

		public Sequence outSequence
		{
			get { return myOutSequence; }
			set { myOutSequence = value;
				if (myCameras != null)
				{
					for (int i = 0; i < myCameras.GetCount(); ++i)
					{
						if(myCameras[i] != null)
							myCameras[i].outSequence = value;
					}
				}
			}
		}

		public Callback endOfAnimationHook
		{
			get { return myEndOfAnimationHook; }
			set { myEndOfAnimationHook = value;
				if (myCameras != null)
				{
					for (int i = 0; i < myCameras.GetCount(); ++i)
					{
						if(myCameras[i] != null)
							myCameras[i].endOfAnimationHook = value;
					}
				}
			}
		}

		public ConditionDelegate _sys_endOfAnimationDelegate
		{
			get { return myEndOfAnimation; }
			set
			{
				myEndOfAnimation = value;
				if (myCameras != null)
				{
					for (int i = 0; i < myCameras.GetCount(); ++i)
					{
						if(myCameras[i] != null)
							myCameras[i]._sys_endOfAnimationDelegate = value;
					}
				}
			}
		}

		/// <summary>
		/// Returns the largest myFrame among the key frames, or 0 when there are none; for example,
		/// frames 3, 7 and 5 give 7.
		/// </summary>
		public int getLastKeyFrameIndex()
		{
			if(myKeyFrames == null || myKeyFrames.GetCount() == 0)
				return 0;

			var frameIndex = -1;
			for (int i2 = 0; i2 < myKeyFrames.GetCount(); i2++)
			{
				var keyFrame = myKeyFrames[i2];
				if (keyFrame.myFrame > frameIndex)
					frameIndex = keyFrame.myFrame;
			}
			return frameIndex;
		}

		public void removeKeyFrames(int frameIndex)
        {
			if(myKeyFrames == null || myKeyFrames.GetCount() == 0)
				return;

			// Walks backwards so that RemoveAt never shifts an entry that has not been checked
			// yet.
			for (int i = myKeyFrames.GetCount(); --i >= 0;) {
				if (myKeyFrames[i].myFrame == frameIndex)
					myKeyFrames.RemoveAt(i);
			} 
            
			// _resetKeyFrames reads myKeyFrames without a null check; the early return above
			// guarantees it is set here.
			myKeyFrames.Sort(myKeyFrameIndexComparator);
			_resetKeyFrames ();
		}

		/// <summary>
		/// Appends matching key frames to keyFrames in list order and never clears it first; the
		/// overloads below filter the same way by part, by part and frame, or by part name and
		/// frame.
		/// </summary>
		public void loadKeyFrames(int frameIndex, ActionList<KeyFrame> keyFrames)
		{
			if(myKeyFrames == null || myKeyFrames.GetCount() == 0)
				return;
			
			for (var i2 = 0; i2 < myKeyFrames.GetCount(); i2++)
			{
				var keyFrame = myKeyFrames[i2];
				if(keyFrame.myFrame == frameIndex)
					keyFrames.Add(keyFrame);
			}
		}

		public void loadKeyFrames(BaseObject part, ActionList<KeyFrame> keyFrames)
		{
			if(myKeyFrames == null || myKeyFrames.GetCount() == 0)
				return;
			
			for (var i2 = 0; i2 < myKeyFrames.GetCount(); i2++)
			{
				var keyFrame = myKeyFrames[i2];
				if(keyFrame.myPart == part)
					keyFrames.Add(keyFrame);
			}
		}

		public void loadKeyFrames(int frameIndex, BaseObject part, ActionList<KeyFrame> keyFrames)
		{
			if(myKeyFrames == null || myKeyFrames.GetCount() == 0)
				return;
			
			for (var i2 = 0; i2 < myKeyFrames.GetCount(); i2++)
			{
				var keyFrame = myKeyFrames[i2];
				if(keyFrame.myPart == part && keyFrame.myFrame == frameIndex)
					keyFrames.Add(keyFrame);
			}
		}

		public void loadKeyFrames(int frameIndex, Str partName, ActionList<KeyFrame> keyFrames)
		{
			if(myKeyFrames == null || myKeyFrames.GetCount() == 0)
				return;
			
			for (var i2 = 0; i2 < myKeyFrames.GetCount(); i2++)
			{
				var keyFrame = myKeyFrames[i2];
				if(keyFrame.myPartName == partName && keyFrame.myFrame == frameIndex)
					keyFrames.Add(keyFrame);
			}
		}

		/// <summary>
		/// A single shared comparator serves every sort, so no comparator is allocated per call.
		/// </summary>
		private static KeyFrameIndexComparator myKeyFrameIndexComparator = new KeyFrameIndexComparator();
		public void _resetKeyFrames()
		{
			for (var i = 0; i < myKeyFrames.GetCount(); i++)
			{
				KeyFrame keyFrame = myKeyFrames[i];
				keyFrame._reset();
			}
		}
	}
}
