using System.Collections.Generic;
using App.Jobs;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.serialization;
using ni.ui;
using ni.utils.str;

namespace ni.game.briefings
{
	/// <summary>
	/// A "forewordComics" or "afterwordComics" story: pictures shown one after another in the
	/// Data/Windows/ComicsScreen window (a UIWindowBriefing with a "Picture" mesh and a "Text"
	/// text). A left click, or the frame's time when it is above 0, goes to the next frame; after
	/// the last one the completion callback runs and the window stays until destroyFramePopup.
	/// Frames use the DialogFrame keys: "background" is the picture, "leftText" the caption.
	/// </summary>
	public class Comics
	{
		private static readonly Str str_DataWindows_ComicsScreen = Str.create("Data/Windows/ComicsScreen");

		private string myName = string.Empty;
		private readonly List<DialogFrame> myFrames = new List<DialogFrame>();
		private int myCurrentFrame;
		private UIWindowBriefing myFramePopup;
		private IListenerHolder myClickListener;
		private Job myFrameJob;
		private JobCallback myCompleted;

		public void onComplete(JobCallback completed)
		{
			myCompleted = completed;
		}

		public void start()
		{
			myCurrentFrame = 0;
			if (myFramePopup == null)
			{
				myFramePopup = GameContext.Windows.openWindow<UIWindowBriefing>(str_DataWindows_ComicsScreen, WindowType.Popup);
			}
			if (myClickListener == null)
			{
				myClickListener = GameContext.Events.registerListener<MouseClickEvent>(delegate (MouseClickEvent evt)
				{
					if (evt.isLeftButtonClick)
					{
						showNextFrame();
					}
				});
			}
			showFrame();
		}

		public void destroyFramePopup()
		{
			if (myFramePopup != null)
			{
				myFramePopup.destroy();
				myFramePopup = null;
			}
		}

		private void showNextFrame()
		{
			myCurrentFrame++;
			showFrame();
		}

		private void showFrame()
		{
			cancelFrameJob();
			if (myCurrentFrame >= myFrames.Count)
			{
				finish();
				return;
			}

			DialogFrame frame = myFrames[myCurrentFrame];
			MeshAnimatorObject picture = myFramePopup.getChildByName<MeshAnimatorObject>("Picture");
			if (picture != null && !Str.isNullOrEmpty(frame.myBackgroundRes))
			{
				picture.setMesh(frame.myBackgroundRes);
			}
			TextObjectTMP text = myFramePopup.getChildByName<TextObjectTMP>("Text");
			if (text != null)
			{
				text.setText(frame.myLeftText);
			}
			if (frame.myTime > 0)
			{
				myFrameJob = GameContext.PrimaryTicker.Add(frame.myTime, delegate
				{
					myFrameJob = null;
					showNextFrame();
				}, "ComicsFrameJob", false, 0);
			}
		}

		private void finish()
		{
			if (myClickListener != null)
			{
				myClickListener.unlisten();
				myClickListener = null;
			}
			if (myCompleted != null)
			{
				JobCallback completed = myCompleted;
				myCompleted = null;
				completed();
			}
		}

		private void cancelFrameJob()
		{
			if (myFrameJob != null)
			{
				GameContext.PrimaryTicker.Cancel(myFrameJob);
				myFrameJob = null;
			}
		}

		public void serialize(JsonSerializer serializer)
		{
			serializer.add("name", myName);
			JsonSerializer.Array frames = serializer.addArray("frames");
			for (int i = 0; i < myFrames.Count; i++)
			{
				myFrames[i].serialize(frames.addItem());
			}
		}

		public void unSerialize(JsonSerializer serializer)
		{
			myName = serializer.getString("name", string.Empty);
			myFrames.Clear();
			JsonSerializer.Array frames = serializer.getArray("frames");
			if (frames == null)
			{
				return;
			}
			for (int i = 0; i < frames.size(); i++)
			{
				DialogFrame frame = new DialogFrame();
				frame.unSerialize(frames.getItem(i));
				myFrames.Add(frame);
			}
		}
	}
}
