using ni.serialization;
using ni.utils.str;

namespace ni.game.achievements
{
	/// <summary>
	/// One achievement of the config: texts, icon, and either a counted variable with the amount
	/// to reach, or none (then only a trigger completes it).
	/// </summary>
	public class Achieve
	{
		public Achieve(JsonSerializer json)
		{
			myId = json.getString("id", string.Empty);
			myNameKey = json.getString("name", string.Empty);
			myDescriptionKey = json.getString("description", string.Empty);
			myIcon = json.getStr("icon");
			myVarName = json.getStr("var");
			myValue = json.getFloat("value", 1f);
		}

		public string getId()
		{
			return myId;
		}

		public string getNameKey()
		{
			return myNameKey;
		}

		public string getDescriptionKey()
		{
			return myDescriptionKey;
		}

		public Str getIcon()
		{
			return myIcon;
		}

		public bool getCompleted()
		{
			return myCompleted;
		}

		public void setCompleted(bool completed)
		{
			myCompleted = completed;
		}

		/// <summary>
		/// Null when the achievement counts nothing.
		/// </summary>
		public Str getVarName()
		{
			return Str.isNullOrEmpty(myVarName) ? null : myVarName;
		}

		public float getCounter()
		{
			return myCounter;
		}

		public void setCounter(float counter)
		{
			myCounter = counter;
		}

		/// <summary>
		/// True once the counter has reached the configured value.
		/// </summary>
		public bool isCounterReached()
		{
			return myCounter >= myValue;
		}

		private string myId;
		private string myNameKey;
		private string myDescriptionKey;
		private Str myIcon;
		private Str myVarName;
		private float myValue;
		private float myCounter;
		private bool myCompleted;
	}
}
