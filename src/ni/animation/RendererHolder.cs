/*
 * Holds one MeshRenderer and turns layered color settings into shader parameters, passing each
 * change on to child parts through the supplied foreach delegate. Hue/saturation/brightness/alpha
 * and tint each come in three layers: the holder's own, one from its parent and one from an
 * effect. updateShader merges these layers, picks a tiled or plain shader, and writes tint, hue
 * ranges and blend modes to the renderer's material. Parent, effect and darken setters do nothing
 * when the needProcess delegate returns false, while the holder's own setters always apply.
 */
using System;
using System.Collections.Generic;
using App.Editor.Events;
using App.Jobs;
using ni.game.based;
using ni.utils.material;
using ni.utils.math;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace ni.animation
{
	public class RendererHolder : IAlphable
	{
		/// <summary>
		/// Neutral values: HSBA offsets of zero with alpha 1, and RGBT white with zero tint
		/// strength, which updateShader turns into the tint (0, 0, 0, 1).
		/// </summary>
		public static readonly Vector4 DefaultHSBA = new Vector4(0f, 0f, 0f, 1f);
		public static readonly Vector4 DefaultRGBT = new Vector4(1f, 1f, 1f, 0f);
		private readonly TransformComponent myTDC;

		private readonly MeshRenderer myRenderer;
		private Vector4 myHSBA = DefaultHSBA;
		private Vector4 myParentHSBA = DefaultHSBA;
		private Vector4 myEffectHSBA = DefaultHSBA;

		private Vector4 myRGBT = DefaultRGBT;
		private Vector4 myParentRGBT = DefaultRGBT;
		private Vector4 myEffectRGBT = DefaultRGBT;

		private List<Vector4> myHueRangeList = null;
		private List<Vector4> myHueRangeColorsList = null;

		private bool myIsDarken = false;
		private bool myIsBlending = false;
		private bool myIsTiled = false;
		private bool myIsRotated = false;

		private float myTilingScaleX = 1f;
		private float myTilingScaleY = 1f;

		private int mySrcMode = (int) BlendMode.SrcAlpha;
		private int myDstMode = (int) BlendMode.One;

		/// <summary>
		/// Calls the given action on every child part; the setters use it to push each change down.
		/// </summary>
		private readonly ForeachPartDelegate myForeachPartDelegate;
		/// <summary>
		/// Gate checked by the parent, effect and darken setters.
		/// </summary>
		private readonly ConditionDelegate myNeedProcessDelegate;

		public RendererHolder(MeshRenderer renderer, TransformComponent tdc, ForeachPartDelegate foreachPartDelegate, ConditionDelegate needProcessDelegate)
		{
			myRenderer = renderer;
			myTDC = tdc;
			myForeachPartDelegate = foreachPartDelegate;
			myNeedProcessDelegate = needProcessDelegate;
		}

		public bool IsBlending
		{
			get { return myIsBlending; }
			set
			{
				myIsBlending = value;
				// Parts receive the same value, so blending settings apply to the whole hierarchy
				// below this holder.
				myForeachPartDelegate((part) =>
				{
					part.IsBlending = value;
				});

				updateShader();
			}
		}

		public int SrcMode
		{
			get { return mySrcMode; }
			set
			{
				mySrcMode = value;
				myForeachPartDelegate((part) =>
				{
					part.SrcMode = value;
				});

				updateShader();
			}
		}

		public int DstMode
		{
			get { return myDstMode; }
			set
			{
				myDstMode = value;
				myForeachPartDelegate((part) =>
				{
					part.DstMode = value;
				});

				updateShader();
			}
		}

		public bool IsRotated
		{
			get { return myIsRotated; }
			// Does not call updateShader, so the swapped tile counts take effect only on the next
			// update.
			set
			{
				myIsRotated = value;
			}
		}

		public MeshRenderer Renderer
		{
			get { return myRenderer; }
		}

		public void setAlpha(float value)
		{
			Vector4 hsba = getHSBA();

			// Keeps h, s and b and replaces alpha. Going through setHSBA also passes the result to
			// the parts as their parent HSBA.
			setHSBA(new Vector4(hsba.x, hsba.y, hsba.z, value));
		}

		public Vector4 getHSBA()
		{
			return myHSBA;
		}

		public void setDarken(bool darken, bool forcedMode = false)
		{
			if (myNeedProcessDelegate() == false)
			{
				return;
			}

			// Acts only when the state changes, so repeated calls with the same value neither
			// restart the fade nor reach the parts.
			if (darken != myIsDarken)
			{
				myIsDarken = darken;

				// Unity's Renderer.material gives this renderer its own material instance, so
				// these values do not change other renderers that share the original material.
				var material = Renderer.material;

				if (darken)
				{
					updateShader(true);

					material.SetFloat("_Darken", 1f);
					material.SetFloat("_DarkenBeginTime", Time.timeSinceLevelLoad);
					// The shader gets a start time and an end time for the darkening; forcedMode
					// shortens the span from 1 second to 0.01 seconds.
					material.SetFloat("_DarkenEndTime", Time.timeSinceLevelLoad + (forcedMode ? 0.01f : 1f));
				}
				else
				{
					material.SetFloat("_Darken", 0f);
				}

				myForeachPartDelegate((part) =>
				{
					part.setDarken(darken, forcedMode);
				});
			}
		}

		public void setHSBA(Vector4 hsba)
		{
			myHSBA = hsba;
			updateShader();
			myForeachPartDelegate((part) =>
			{
				// The holder's own HSBA becomes each part's parent HSBA.
				part.setParentHSBA(hsba);
			});
		}

		public void setParentHSBA(Vector4 hsba)
		{
			if (myNeedProcessDelegate() == false)
			{
				return;
			}

			myParentHSBA = hsba;
			updateShader();
			myForeachPartDelegate((part) =>
			{
				// The parent value is passed down unchanged, not merged with this holder's own
				// HSBA.
				part.setParentHSBA(hsba);
			});
		}

		public void setEffectHSBA(Vector4 hsba)
		{
			if (myNeedProcessDelegate() == false)
			{
				return;
			}

			myEffectHSBA = hsba;
			updateShader();
			myForeachPartDelegate((part) =>
			{
				part.setEffectHSBA(hsba);
			});
		}

		public Vector4 getRGBT()
		{
			return myRGBT;
		}

		public void setRGBT(Vector4 rgbt)
		{
			myRGBT = rgbt;
			updateShader();
			myForeachPartDelegate((part) =>
			{
				part.setParentRGBT(rgbt);
			});
		}

		public List<Vector4> getHueRangesList()
		{
			return myHueRangeList;
		}

		public List<Vector4> getHueRangeColorsList()
		{
			return myHueRangeColorsList;
		}

		public void clearHueRangeList()
		{
			myHueRangeList = null;
			myHueRangeColorsList = null;
			updateShader();
			myForeachPartDelegate((part) =>
			{
				part.clearHueRangeList();
			});
		}

		public void setHueRangeList(List<Vector4> hueRangeList, List<Vector4> hueRangeColorsList)
		{
			// Each holder keeps its own copy of the lists, so later additions are applied once per
			// holder.
			myHueRangeList = hueRangeList != null ? new List<Vector4>(hueRangeList) : null;
			myHueRangeColorsList = hueRangeColorsList != null ? new List<Vector4>(hueRangeColorsList) : null;
			updateShader();
			myForeachPartDelegate((part) =>
			{
				part.setHueRangeList(hueRangeList, hueRangeColorsList);
			});
		}

		public void addHueChange(Vector4 hueRange, Vector4 hueRangeColors)
		{
			// Both lists are created on first use and grow together, so entry i of one pairs with
			// entry i of the other in the shader arrays.
			if (myHueRangeList == null)
			{
				myHueRangeList = new List<Vector4>();
			}

			if (myHueRangeColorsList == null)
			{
				myHueRangeColorsList = new List<Vector4>();
			}

			myHueRangeList.Add(hueRange);
			myHueRangeColorsList.Add(hueRangeColors);

			updateShader();
			myForeachPartDelegate((part) =>
			{
				part.addHueChange(hueRange, hueRangeColors);
			});
		}

		public void setParentRGBT(Vector4 rgbt)
		{
			if (myNeedProcessDelegate() == false)
			{
				return;
			}

			myParentRGBT = rgbt;
			updateShader();
			myForeachPartDelegate((part) =>
			{
				part.setParentRGBT(rgbt);
			});
		}

		public void setEffectRGBT(Vector4 rgbt)
		{
			if (myNeedProcessDelegate() == false)
			{
				return;
			}

			myEffectRGBT = rgbt;
			updateShader();
			myForeachPartDelegate((part) =>
			{
				part.setEffectRGBT(rgbt);
			});
		}

		public Vector4 getEffectRGBT()
		{
			return myEffectRGBT;
		}

		public Vector4 getEffectHSBA()
		{
			return myEffectHSBA;
		}

		public bool isTiled()
		{
			return myIsTiled;
		}

		protected bool isShaderDataChanged()
		{
			// True when any layer differs from its default or when any hue range list exists, even
			// an empty one.
			return DefaultHSBA != myHSBA || DefaultRGBT != myRGBT || DefaultHSBA != myParentHSBA || DefaultRGBT != myParentRGBT || DefaultHSBA != myEffectHSBA || DefaultRGBT != myEffectRGBT || myHueRangeList != null || myHueRangeColorsList != null;
		}

		private static Vector4 mergeHSBA(Vector4 hsba, Vector4 effect)
		{
			// Hue offsets add. Saturation and brightness keep the stronger value when both have
			// the same sign and add otherwise, and alpha multiplies. For example, saturations 0.3
			// and 0.5 give 0.5, saturations 0.3 and -0.2 give 0.1, and alphas 0.5 and 0.5 give
			// 0.25.
			float h = hsba.x + effect.x;

			float s;

			if (hsba.y < 0f && effect.y < 0f)
			{
				s = hsba.y < effect.y ? hsba.y : effect.y;
			}
			else if (hsba.y > 0f && effect.y > 0f)
			{
				s = hsba.y > effect.y ? hsba.y : effect.y;
			}
			else
			{
				s = hsba.y + effect.y;
			}

			float b;

			if (hsba.z < 0f && effect.z < 0f)
			{
				b = hsba.z < effect.z ? hsba.z : effect.z;
			}
			else if (hsba.z > 0f && effect.z > 0f)
			{
				b = hsba.z > effect.z ? hsba.z : effect.z;
			}
			else
			{
				b = hsba.z + effect.z;
			}

			return new Vector4(h, s, b, hsba.w * effect.w);
		}

		private Vector4 calculateHSBA()
		{
			var result = myHSBA;

			// Own, then parent, then effect: each layer is merged in only when it differs from the
			// default.
			if (DefaultHSBA != myParentHSBA)
			{
				result = mergeHSBA(myHSBA, myParentHSBA);
			}

			if (myEffectHSBA != DefaultHSBA)
			{
				return mergeHSBA(result, myEffectHSBA);
			}

			return result;
		}

		private Vector4 calculateRGBT()
		{
			// Tints are not merged. A non-default effect wins, then a parent whose strength w
			// exceeds Epsilon, then the holder's own tint.
			if (myEffectRGBT != DefaultRGBT)
			{
				return myEffectRGBT;
			}

			if (myParentRGBT.w > NIMathUtils.Epsilon)
			{
				return myParentRGBT;
			}

			return myRGBT;
		}

		public virtual void updateShader(bool force = false)
		{
			if (myIsTiled)
			{
				Renderer.material.shader = MaterialUtils.shaderHSBAWithTiling;
				if (IsRotated)
				{
					// The tile count is the transform scale divided by the tiling scale, made
					// positive, and rotation swaps the axes. For example, scaleX 4 with tiling
					// scale 2 gives _TilesX 2 when unrotated and _TilesY 2 when rotated.
					Renderer.material.SetFloat("_TilesY", Mathf.Abs(myTDC.getScaleX() / myTilingScaleX));
					Renderer.material.SetFloat("_TilesX", Mathf.Abs(myTDC.getScaleY() / myTilingScaleY));
				}
				else
				{
					Renderer.material.SetFloat("_TilesX", Mathf.Abs(myTDC.getScaleX() / myTilingScaleX));
					Renderer.material.SetFloat("_TilesY", Mathf.Abs(myTDC.getScaleY() / myTilingScaleY));
				}
			}
			else
			{
				Renderer.material.shader = MaterialUtils.shaderHSBA;
			}

			Renderer.material.SetVector("_HSLAAdjust", calculateHSBA());

			var rgbt = calculateRGBT();
			// The color is premultiplied by the strength w, and the fourth component keeps the
			// remainder: rgbt (1, 0, 0, 0.25) gives tint (0.25, 0, 0, 0.75).
			var tint = new Vector4(rgbt.x * rgbt.w, rgbt.y * rgbt.w, rgbt.z * rgbt.w, 1f - rgbt.w);

			Renderer.material.SetVector("_Tint", tint);

			// An empty or null list sets the range count to zero, so no earlier ranges apply.
			if (myHueRangeList != null && myHueRangeList.Count != 0)
			{
				Renderer.material.SetVectorArray("_Ranges", myHueRangeList);
				Renderer.material.SetVectorArray("_RangesColors", myHueRangeColorsList);
				Renderer.material.SetInt("_RangesLength", myHueRangeList.Count);
			}
			else
			{
				Renderer.material.SetInt("_RangesLength", 0);
			}

			if (myIsBlending)
			{
				// Custom blend factors apply only while IsBlending is set; otherwise SrcAlpha with
				// OneMinusSrcAlpha, ordinary alpha blending, is written.
				Renderer.material.SetInt("MySrcMode", mySrcMode);
				Renderer.material.SetInt("MyDstMode", myDstMode);
			}
			else
			{
				Renderer.material.SetInt("MySrcMode", (int) BlendMode.SrcAlpha);
				Renderer.material.SetInt("MyDstMode", (int) BlendMode.OneMinusSrcAlpha);
			}
		}

		public void tiling()
		{
			myIsTiled = true;
			updateShader();
		}

		public void tiling(float scaleX, float scaleY)
		{
			// The scales act as divisors in the tile-count formula and are set before tiling is
			// enabled, so the first update already uses them.
			myTilingScaleX = scaleX;
			myTilingScaleY = scaleY;

			tiling();
		}

		public void resetTiling()
		{
			myIsTiled = false;

			// Restores the divisors to 1 so that a later tiling() call without arguments counts
			// tiles from the raw transform scale.
			myTilingScaleX = 1f;
			myTilingScaleY = 1f;

			updateShader();
		}

		public float getTilingScaleX()
		{
			return myTilingScaleX;
		}

		public float getTilingScaleY()
		{
			return myTilingScaleY;
		}
	}
}
