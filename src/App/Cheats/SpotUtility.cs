namespace App.Cheats
{
	public partial class SpotUtility
	{
		public SpotUtility()
		: base()
		{
		}

		/// <summary>
		/// Applies to both the spot handle and the base object; a missing collider is only created
		/// when enabling.
		/// </summary>
		public static void SetHoverEnabled(EntityBase entity, bool enabled)
		{
			global::App.Editor.Events.SpotHolder holder = entity.FindComponent<global::App.Editor.Events.SpotHolder>(global::App.Editor.Events.SpotHolder.TypeIndex);
			if (holder != null) {
				UnityEngine.Collider spotCollider = holder.spot.getHoverCollider();
				if (spotCollider != null) {
					spotCollider.enabled = enabled;
				} else if (enabled) {
					holder.spot.addCollider();
				}
			}

			global::App.Editor.Events.TransformComponent transformComponent = entity.FindComponent<global::App.Editor.Events.TransformComponent>(global::App.Editor.Events.TransformComponent.TypeIndex);
			if (transformComponent != null) {
				ni.game.based.BaseObject baseObject = transformComponent.GetBaseObject();
				UnityEngine.Collider objectCollider = baseObject.getHoverCollider();
				if (objectCollider != null) {
					objectCollider.enabled = enabled;
				} else if (enabled) {
					baseObject.addCollider(null);
				}
			}
		}

		/// <summary>
		/// Attaches the spot to the holder's spot and to the base object when each exists; a Unity
		/// object can have only one parent, so if both exist the base object wins.
		/// </summary>
		public static void AddSpot(EntityBase entity, ni.game.based.Spot spot)
		{
			global::App.Editor.Events.SpotHolder holder = entity.FindComponent<global::App.Editor.Events.SpotHolder>(global::App.Editor.Events.SpotHolder.TypeIndex);
			if (holder != null) {
				holder.spot.addChild(spot, new UnityEngine.Vector3(), false);
			}

			global::App.Editor.Events.TransformComponent transformComponent = entity.FindComponent<global::App.Editor.Events.TransformComponent>(global::App.Editor.Events.TransformComponent.TypeIndex);
			if (transformComponent != null) {
				transformComponent.GetBaseObject().addChild(spot, new UnityEngine.Vector3(), false);
			}
		}
	}
}
