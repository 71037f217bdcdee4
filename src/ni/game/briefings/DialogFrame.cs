using ni.serialization;
using ni.utils.str;

namespace ni.game.briefings
{
	/// <summary>
	/// One frame of a dialog or comics: a background, the left and right portraits, a line of
	/// text for either side, and how long the frame stays (ms). Keys: "background", "left",
	/// "right", "leftText", "rightText", "time"; all may be left out.
	/// </summary>
	public class DialogFrame
	{
		public Str myBackgroundRes = Str.Empty;
		public Str myLeftRes = Str.Empty;
		public Str myRightRes = Str.Empty;
		public string myLeftText = string.Empty;
		public string myRightText = string.Empty;
		public int myTime;

		public void serialize(JsonSerializer serializer)
		{
			if (!Str.isNullOrEmpty(myBackgroundRes))
			{
				serializer.add("background", myBackgroundRes);
			}
			if (!Str.isNullOrEmpty(myLeftRes))
			{
				serializer.add("left", myLeftRes);
			}
			if (!Str.isNullOrEmpty(myRightRes))
			{
				serializer.add("right", myRightRes);
			}
			if (!string.IsNullOrEmpty(myLeftText))
			{
				serializer.add("leftText", myLeftText);
			}
			if (!string.IsNullOrEmpty(myRightText))
			{
				serializer.add("rightText", myRightText);
			}
			serializer.add("time", myTime);
		}

		public void unSerialize(JsonSerializer serializer)
		{
			myBackgroundRes = serializer.getStr("background", Str.Empty);
			myLeftRes = serializer.getStr("left", Str.Empty);
			myRightRes = serializer.getStr("right", Str.Empty);
			myLeftText = serializer.getString("leftText", string.Empty);
			myRightText = serializer.getString("rightText", string.Empty);
			myTime = serializer.getInt("time", 0);
		}
	}
}
