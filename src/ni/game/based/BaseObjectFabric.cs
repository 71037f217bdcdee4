namespace ni.game.based
{
	/// <summary>
	/// Creates objects of class T; callOnCreate runs onCreated at once (leave it false when the
	/// file load will run it).
	/// </summary>
	public class BaseObjectFabric<T> : IBaseObjectFabric where T : BaseObject
	{
		private readonly bool myCallOnCreate;
		private readonly bool myNeedLoadFromFile;

		public BaseObjectFabric(bool callOnCreate, bool needLoadFromFile)
		{
			myCallOnCreate = callOnCreate;
			myNeedLoadFromFile = needLoadFromFile;
		}

		public BaseObject createInstance()
		{
			return BaseObject.createObject<T>(null, myCallOnCreate);
		}

		public bool needLoadFromFile()
		{
			return myNeedLoadFromFile;
		}
	}
}
