/*
 * Defines the value groups a key frame sets on its part, and how they are written to and read from
 * JSON. KeyParameter.create builds a group from its JSON key. TransformParameter writes the part's
 * local transform and mirrors it into the part's TransformDataComponent. ColorParameter sends
 * colour values to the part's renderer holder. Each group applies either its own values, or a
 * blend toward the same kind of group in the next key frame of the part.
 */
using UnityEngine;
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh
{
	/// <summary>
	/// A group of values a key frame sets on its part. Between two key frames of the same part
	/// the values are interpolated linearly.
	/// </summary>
	public abstract class KeyParameter
	{
		/// <summary>
		/// The key of the group in a key frame's JSON.
		/// </summary>
		public abstract string getName();

		/// <summary>
		/// KeyFrame's TweenParam calls this on the key frame's own frame when the part has no later
		/// key frame.
		/// </summary>
		public abstract void apply(BaseObject part);

		/// <summary>
		/// Applies the values at t (0..1) of the way from this group to next.
		/// </summary>
		public abstract void apply(BaseObject part, KeyParameter next, float t);

		public abstract void serialize(JsonSerializer serializer);

		public abstract void unSerialize(JsonSerializer serializer);

		/// <summary>
		/// Gives null for any name other than the two NAME constants; KeyFrame.unSerialize only
		/// passes those two.
		/// </summary>
		public static KeyParameter create(string name)
		{
			if (name == TransformParameter.NAME)
			{
				return new TransformParameter();
			}
			if (name == ColorParameter.NAME)
			{
				return new ColorParameter();
			}
			return null;
		}

		/// <summary>
		/// Local position, scale and angles of the part.
		/// </summary>
		public class TransformParameter : KeyParameter
		{
			public const string NAME = "transform";

			public float X;
			public float Y;
			public float Z;
			public float ScaleX = 1f;
			public float ScaleY = 1f;
			public float Angle;
			public float XZAngle;
			/// <summary>
			/// Cleared for "up" parts, which keep their own z.
			/// </summary>
			public bool HasZ = true;

			public override string getName()
			{
				return NAME;
			}

			public override void apply(BaseObject part)
			{
				set(part, X, Y, Z, ScaleX, ScaleY, Angle, XZAngle);
			}

			public override void apply(BaseObject part, KeyParameter next, float t)
			{
				// The cast needs next to be the same kind; KeyFrame.process pairs groups by
				// getName, so it always is.
				TransformParameter to = (TransformParameter)next;
				set(part, Mathf.Lerp(X, to.X, t), Mathf.Lerp(Y, to.Y, t), Mathf.Lerp(Z, to.Z, t),
					Mathf.Lerp(ScaleX, to.ScaleX, t), Mathf.Lerp(ScaleY, to.ScaleY, t),
					Mathf.Lerp(Angle, to.Angle, t), Mathf.Lerp(XZAngle, to.XZAngle, t));
			}

			private void set(BaseObject part, float x, float y, float z, float scaleX, float scaleY, float angle, float xzAngle)
			{
				Transform transform = part.transform;
				// Without HasZ the lerped z is dropped and the part's current local z stays.
				transform.localPosition = new Vector3(x, y, HasZ ? z : transform.localPosition.z);
				// Local z scale is kept, so only the flat scale is keyed.
				transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
				// Both angles are in degrees: XZAngle turns about y, Angle about z, and there is
				// no x rotation.
				transform.localRotation = Quaternion.Euler(0f, xzAngle, angle);

				// Reads localPosition back after it is set, so the copy holds the kept z when HasZ
				// is false.
				part.TransformDataComponent.setPosition(transform.localPosition);
				part.TransformDataComponent.setScale(scaleX, scaleY);
				part.TransformDataComponent.setZAngle(angle);
				part.TransformDataComponent.setXZAngle(xzAngle);
			}

			public override void serialize(JsonSerializer serializer)
			{
				serializer.add("x", X);
				serializer.add("y", Y);
				serializer.add("z", Z);
				serializer.add("scaleX", ScaleX);
				serializer.add("scaleY", ScaleY);
				serializer.add("angle", Angle);
				serializer.add("xzAngle", XZAngle);
			}

			public override void unSerialize(JsonSerializer serializer)
			{
				X = serializer.getFloat("x");
				Y = serializer.getFloat("y");
				Z = serializer.getFloat("z");
				// A missing scale reads as 1 and other missing values as 0, which matches the
				// field defaults. HasZ is never written, so a loaded group always has z.
				ScaleX = serializer.getFloat("scaleX", 1f);
				ScaleY = serializer.getFloat("scaleY", 1f);
				Angle = serializer.getFloat("angle");
				XZAngle = serializer.getFloat("xzAngle");
			}
		}

		/// <summary>
		/// Colour adjustment of the part: hue and alpha as the renderer takes them, saturation and
		/// brightness times 100, and the RGB tint with its strength.
		/// </summary>
		public class ColorParameter : KeyParameter
		{
			public const string NAME = "color";

			public float Hue;
			public float Saturation;
			public float Brightness;
			public float Alpha = 1f;
			public float RedTint = 1f;
			public float GreenTint = 1f;
			public float BlueTint = 1f;
			public float Tint;

			public override string getName()
			{
				return NAME;
			}

			public override void apply(BaseObject part)
			{
				set(part, new Vector4(Hue, Saturation, Brightness, Alpha), new Vector4(RedTint, GreenTint, BlueTint, Tint));
			}

			public override void apply(BaseObject part, KeyParameter next, float t)
			{
				// Vector4.Lerp clamps t to 0..1. For example, t = 0.25 from Alpha 1 to Alpha 0
				// gives 0.75.
				ColorParameter to = (ColorParameter)next;
				set(part,
					Vector4.Lerp(new Vector4(Hue, Saturation, Brightness, Alpha), new Vector4(to.Hue, to.Saturation, to.Brightness, to.Alpha), t),
					Vector4.Lerp(new Vector4(RedTint, GreenTint, BlueTint, Tint), new Vector4(to.RedTint, to.GreenTint, to.BlueTint, to.Tint), t));
			}

			private static void set(BaseObject part, Vector4 hsba, Vector4 rgbt)
			{
				// A part without a renderer holder ignores colour keys.
				if (part.rendererHolder == null)
				{
					return;
				}
				// Saturation and brightness are stored times 100, so 50 reaches the renderer as
				// 0.5. Hue and alpha pass unchanged.
				part.rendererHolder.setHSBA(new Vector4(hsba.x, hsba.y / 100f, hsba.z / 100f, hsba.w));
				part.rendererHolder.setRGBT(rgbt);
			}

			public override void serialize(JsonSerializer serializer)
			{
				serializer.add("hue", Hue);
				serializer.add("saturation", Saturation);
				serializer.add("brightness", Brightness);
				serializer.add("alpha", Alpha);
				serializer.add("redTint", RedTint);
				serializer.add("greenTint", GreenTint);
				serializer.add("blueTint", BlueTint);
				serializer.add("tint", Tint);
			}

			public override void unSerialize(JsonSerializer serializer)
			{
				Hue = serializer.getFloat("hue");
				Saturation = serializer.getFloat("saturation");
				Brightness = serializer.getFloat("brightness");
				// Alpha and the three tints default to 1, while hue, saturation, brightness and
				// tint strength default to 0. So a group read from an empty object leaves the
				// part's colour unchanged.
				Alpha = serializer.getFloat("alpha", 1f);
				RedTint = serializer.getFloat("redTint", 1f);
				GreenTint = serializer.getFloat("greenTint", 1f);
				BlueTint = serializer.getFloat("blueTint", 1f);
				Tint = serializer.getFloat("tint");
			}
		}
	}
}
