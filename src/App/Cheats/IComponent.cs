namespace App.Cheats
{
	/// <summary>
	/// Base of every entity component. Components come from the pool (AnimationPool): Reset runs
	/// when one goes back to it, OnDispose when its entity's object is torn down or the pool is
	/// full and the component is dropped.
	/// </summary>
	public abstract class IComponent
	{
		public virtual void Reset()
		{
		}

		public virtual void OnDispose()
		{
		}

		/// <summary>
		/// Writes the component's type to the log (BaseObject.report lists its components).
		/// </summary>
		public virtual void invokeReport()
		{
			UnityEngine.Debug.Log(GetType().Name);
		}
	}
}
