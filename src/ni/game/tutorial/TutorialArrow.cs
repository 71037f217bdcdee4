/*
 * A mesh-animated tutorial arrow, scaled to 0.6, that setup makes slide endlessly back and forth
 * along its own right axis by the given distance.
 */
namespace ni.game.tutorial
{
	public class TutorialArrow : ni.game.based.MeshAnimatorObject
	{
		public TutorialArrow ()
		{
		}

		protected override void onCreated ()
		{
			base.onCreated ();

			setMesh (Alignments.AppConfig2.GetTutorialArrowResourceName ());
			transform.localScale = new UnityEngine.Vector3 (0.6f, 0.6f, 1f);
		}

		public void setup (float distance)
		{
			UnityEngine.Vector3 pos = transform.position;
			// Both tweens offset from the position captured here, so each loop goes out by
			// distance and back without drifting.
			var t1 = new ScreenEvents.FloatTween (1f, 0f, distance, Effects.EaseCurves2.EaseInOut, delegate (object value) {
				float k = (float)value;
				transform.position = pos + transform.right * k;
			}, false);
			var t2 = new ScreenEvents.FloatTween (1f, distance, 0f, Effects.EaseCurves2.EaseInOut, delegate (object value) {
				float k = (float)value;
				transform.position = pos + transform.right * k;
			}, false);
			var tween1 = Effects.TweenManager.Add (new ScreenEvents.TweenSequence (new Effects.Tween[] { t1, t2 }, false).SetLooping (true));
			// Destroying the arrow also destroys the looping sequence, so it does not outlive the
			// arrow.
			addDestroyHandler (delegate {
				tween1.destroy (false);
			});
		}
	}
}
