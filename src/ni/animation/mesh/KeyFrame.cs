using System.Collections.Generic;
using Alignments;
using ni.game.based;
using ni.serialization;
using ni.utils.str;

namespace ni.animation.mesh
{
	/// <summary>
	/// The state of one part of a composite animator at one frame of a sequence: parameter
	/// groups (transform, colour) and commands. From one key frame of a part to the next key frame
	/// of the same part the parameters are interpolated frame by frame.
	/// </summary>
	public class KeyFrame
	{
		public int myFrame;
		public Str myPartName;
		public Str mySequence;
		public int myCamera = -1;
		public BaseObject myPart;
		public ActionList<KeyFrameCommand> myCommands;

		private readonly List<KeyParameter> myParameters = new List<KeyParameter>();
		private List<TweenParam> myTweens;
		private List<TweenParam> myInterpolations;
		private bool myInterpolationsReady;

		/// <summary>
		/// Applies one parameter group of a key frame: its own values on its frame, or, with a next
		/// key frame, the interpolated values on the frames between the two.
		/// </summary>
		public class TweenParam
		{
			private readonly KeyFrame myFrom;
			private readonly KeyFrame myTo;
			private readonly KeyParameter myParameter;
			private readonly KeyParameter myNextParameter;

			public TweenParam(KeyFrame from, KeyParameter parameter, KeyFrame to, KeyParameter nextParameter)
			{
				myFrom = from;
				myParameter = parameter;
				myTo = to;
				myNextParameter = nextParameter;
			}

			public void runTween(int frame)
			{
				BaseObject part = myFrom.myPart;
				if (part == null)
				{
					return;
				}
				if (myTo == null)
				{
					if (frame == myFrom.myFrame)
					{
						myParameter.apply(part);
					}
					return;
				}
				if (frame < myFrom.myFrame || frame > myTo.myFrame)
				{
					return;
				}
				float t = (frame - myFrom.myFrame) / (float)(myTo.myFrame - myFrom.myFrame);
				myParameter.apply(part, myNextParameter, t);
			}
		}

		/// <summary>
		/// Replaces the group of the same kind, if there is one.
		/// </summary>
		public void addTweenParameters(KeyParameter parameter)
		{
			KeyParameter old = getParameter(parameter.getName());
			if (old != null)
			{
				myParameters.Remove(old);
			}
			myParameters.Add(parameter);
			_reset();
		}

		public void clearTweenParameters()
		{
			myParameters.Clear();
			_reset();
		}

		public KeyParameter getParameter(string name)
		{
			for (int i = 0; i < myParameters.Count; i++)
			{
				if (myParameters[i].getName() == name)
				{
					return myParameters[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Lets the part keep its own z (used for "up" parts).
		/// </summary>
		public void removeZKeyParameter()
		{
			KeyParameter.TransformParameter transform = getParameter(KeyParameter.TransformParameter.NAME) as KeyParameter.TransformParameter;
			if (transform != null)
			{
				transform.HasZ = false;
			}
		}

		public BaseObject getPart(MeshAnimator animator)
		{
			return animator.getPart(myPartName);
		}

		/// <summary>
		/// Drops what was worked out from the other key frames; called when the list changes.
		/// </summary>
		public void _reset()
		{
			myTweens = null;
			myInterpolations = null;
			myInterpolationsReady = false;
		}

		/// <summary>
		/// The interpolations from this key frame to the next key frame of the same part, or null
		/// when it is the part's last one. Resolves the part on the animator first.
		/// </summary>
		public List<TweenParam> process(MeshAnimator animator, ActionList<KeyFrame> keyFrames, KeyFrame keyFrame, int index, bool isForced)
		{
			if (myPart == null)
			{
				myPart = getPart(animator);
			}
			if (!myInterpolationsReady)
			{
				myInterpolationsReady = true;
				KeyFrame next = findNext(keyFrames);
				if (next != null)
				{
					myInterpolations = new List<TweenParam>();
					for (int i = 0; i < myParameters.Count; i++)
					{
						KeyParameter nextParameter = next.getParameter(myParameters[i].getName());
						if (nextParameter != null)
						{
							myInterpolations.Add(new TweenParam(this, myParameters[i], next, nextParameter));
						}
					}
				}
			}
			return myInterpolations;
		}

		private KeyFrame findNext(ActionList<KeyFrame> keyFrames)
		{
			KeyFrame next = null;
			for (int i = 0; i < keyFrames.GetCount(); i++)
			{
				KeyFrame keyFrame = keyFrames.GetAt(i);
				if (keyFrame.myPartName == myPartName && keyFrame.myFrame > myFrame && (next == null || keyFrame.myFrame < next.myFrame))
				{
					next = keyFrame;
				}
			}
			return next;
		}

		/// <summary>
		/// This key frame's own values, applied on its frame.
		/// </summary>
		public List<TweenParam> getTweens()
		{
			if (myTweens == null)
			{
				myTweens = new List<TweenParam>();
				for (int i = 0; i < myParameters.Count; i++)
				{
					myTweens.Add(new TweenParam(this, myParameters[i], null, null));
				}
			}
			return myTweens;
		}

		public void serialize(JsonSerializer serializer)
		{
			serializer.add("frame", myFrame);
			serializer.add("part", myPartName);
			if (mySequence != null)
			{
				serializer.add("sequence", mySequence);
			}
			serializer.add("camera", myCamera);
			for (int i = 0; i < myParameters.Count; i++)
			{
				myParameters[i].serialize(serializer.addObject(myParameters[i].getName()));
			}
			if (myCommands != null && myCommands.GetCount() > 0)
			{
				JsonSerializer.Array commands = serializer.addArray("commands");
				for (int i = 0; i < myCommands.GetCount(); i++)
				{
					myCommands.GetAt(i).serialize(commands.addItem());
				}
			}
		}

		public void unSerialize(JsonSerializer serializer)
		{
			myFrame = serializer.getInt("frame");
			myPartName = serializer.getStr("part");
			mySequence = serializer.getStr("sequence");
			myCamera = serializer.getInt("camera", -1);
			myParameters.Clear();
			string[] names = { KeyParameter.TransformParameter.NAME, KeyParameter.ColorParameter.NAME };
			for (int i = 0; i < names.Length; i++)
			{
				JsonSerializer data = serializer.getObject(names[i]);
				if (data != null)
				{
					KeyParameter parameter = KeyParameter.create(names[i]);
					parameter.unSerialize(data);
					myParameters.Add(parameter);
				}
			}
			myCommands = KeyFrameCommand.loadCommandsFromJson(serializer, "commands");
			_reset();
		}
	}
}
