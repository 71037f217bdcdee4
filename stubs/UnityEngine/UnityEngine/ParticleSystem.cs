// Stand-in for the Unity engine: ParticleSystem, its settings and play state (no particle is simulated or drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity also has Custom = 2, which this stub lacks.
	/// </summary>
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1
	}

	/// <summary>
	/// Unity also has Callback = 3, which sends OnParticleSystemStopped; this stub lacks it.
	/// </summary>
	public enum ParticleSystemStopAction
	{
		None = 0,
		Disable = 1,
		Destroy = 2
	}

	/// <summary>
	/// Three of Unity's many shape types, with Unity's values.
	/// </summary>
	public enum ParticleSystemShapeType
	{
		Sphere = 0,
		Cone = 4,
		Circle = 10
	}

	/// <summary>
	/// Keeps the module settings. A system plays from Play (or from being added, playOnAwake) until
	/// Stop or, when not looping, until duration plus the longest start lifetime has passed in
	/// game time; then its stopAction is applied (Destroy destroys the GameObject, Disable
	/// deactivates it).
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		private static readonly List<ParticleSystem> s_Systems = new List<ParticleSystem>();

		private bool m_Playing;
		private float m_Time;
		private float m_Duration = 5f;
		private bool m_Loop = true;
		private MinMaxCurve m_StartDelay;
		private MinMaxCurve m_StartLifetime = 5f;
		private MinMaxCurve m_StartSpeed = 5f;
		private MinMaxCurve m_StartSize = 1f;
		private MinMaxCurve m_GravityModifier;
		private int m_MaxParticles = 1000;
		private ParticleSystemSimulationSpace m_SimulationSpace;
		private ParticleSystemStopAction m_StopAction;
		private bool m_EmissionEnabled = true;
		private MinMaxCurve m_RateOverTime = 10f;
		private MinMaxCurve m_RateOverDistance;
		private bool m_ShapeEnabled = true;
		private ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
		private float m_Radius = 1f;
		private float m_Angle = 25f;
		private float m_RandomPositionAmount;
		private float m_ArcSpread;
		private bool m_SizeEnabled;
		private MinMaxCurve m_Size = 1f;
		private bool m_ColorEnabled;
		private MinMaxGradient m_Color;
		private bool m_RotationEnabled;
		private float m_RotationX;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public ShapeModule shape => new ShapeModule(this);
		public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
		public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);

		/// <summary>
		/// Unity's Play also plays child systems by default; this one starts only this system and
		/// sets its clock back to zero.
		/// </summary>
		public void Play()
		{
			m_Playing = true;
			m_Time = 0f;
		}

		/// <summary>
		/// Unlike Unity, where a stopped system applies its stopAction once its particles have
		/// died, stopping here never applies it.
		/// </summary>
		public void Stop() => m_Playing = false;

		internal override void OnAttached()
		{
			if (gameObject.GetComponent<ParticleSystemRenderer>() == null) gameObject.AddComponent<ParticleSystemRenderer>();
			s_Systems.Add(this);
			// Plays whenever it is added to an active object; Unity does so only when playOnAwake
			// is set, and this stub has no playOnAwake to clear.
			if (gameObject.activeInHierarchy) Play();
		}

		internal override void ReleaseComponent()
		{
			s_Systems.Remove(this);
			base.ReleaseComponent();
		}

		/// <summary>Advances the playing systems of active scene objects by the frame's game time.</summary>
		internal static void TickAll()
		{
			foreach (ParticleSystem ps in s_Systems.ToArray())
			{
				if (!ps.m_Playing || ps.m_Destroyed || !ps.gameObject.activeInHierarchy || !ps.gameObject.IsInScene) continue;
				ps.m_Time += Time.deltaTime;
				if (ps.m_Loop || ps.m_Time < ps.m_StartDelay.Longest + ps.m_Duration + ps.m_StartLifetime.Longest) continue;
				ps.m_Playing = false;
				if (ps.m_StopAction == ParticleSystemStopAction.Destroy) Object.Destroy(ps.gameObject);
				else if (ps.m_StopAction == ParticleSystemStopAction.Disable) ps.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Only the constant and two-constant forms; Unity's also holds curves and exposes its mode
		/// and constants.
		/// </summary>
		public struct MinMaxCurve
		{
			private readonly float m_Min;
			private readonly float m_Max;

			public MinMaxCurve(float constant)
			{
				m_Min = m_Max = constant;
			}

			/// <summary>A random value between the two constants.</summary>
			public MinMaxCurve(float min, float max)
			{
				m_Min = min;
				m_Max = max;
			}

			internal float Longest => Math.Max(m_Min, m_Max);

			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct MinMaxGradient
		{
			private readonly Gradient m_Gradient;

			public MinMaxGradient(Gradient gradient)
			{
				m_Gradient = gradient;
			}

			public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system)
			{
				m_System = system;
			}

			public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
			public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
			public MinMaxCurve startDelay { get => m_System.m_StartDelay; set => m_System.m_StartDelay = value; }
			public MinMaxCurve startLifetime { get => m_System.m_StartLifetime; set => m_System.m_StartLifetime = value; }
			public MinMaxCurve startSpeed { get => m_System.m_StartSpeed; set => m_System.m_StartSpeed = value; }
			public MinMaxCurve startSize { get => m_System.m_StartSize; set => m_System.m_StartSize = value; }
			public MinMaxCurve gravityModifier { get => m_System.m_GravityModifier; set => m_System.m_GravityModifier = value; }
			public int maxParticles { get => m_System.m_MaxParticles; set => m_System.m_MaxParticles = value; }
			public ParticleSystemSimulationSpace simulationSpace { get => m_System.m_SimulationSpace; set => m_System.m_SimulationSpace = value; }
			public ParticleSystemStopAction stopAction { get => m_System.m_StopAction; set => m_System.m_StopAction = value; }
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem system)
			{
				m_System = system;
			}

			public bool enabled { get => m_System.m_EmissionEnabled; set => m_System.m_EmissionEnabled = value; }
			public MinMaxCurve rateOverTime { get => m_System.m_RateOverTime; set => m_System.m_RateOverTime = value; }
			public MinMaxCurve rateOverDistance { get => m_System.m_RateOverDistance; set => m_System.m_RateOverDistance = value; }
		}

		public struct ShapeModule
		{
			private readonly ParticleSystem m_System;

			internal ShapeModule(ParticleSystem system)
			{
				m_System = system;
			}

			public bool enabled { get => m_System.m_ShapeEnabled; set => m_System.m_ShapeEnabled = value; }
			public ParticleSystemShapeType shapeType { get => m_System.m_ShapeType; set => m_System.m_ShapeType = value; }
			public float radius { get => m_System.m_Radius; set => m_System.m_Radius = value; }
			public float angle { get => m_System.m_Angle; set => m_System.m_Angle = value; }
			public float randomPositionAmount { get => m_System.m_RandomPositionAmount; set => m_System.m_RandomPositionAmount = value; }
			public float arcSpread { get => m_System.m_ArcSpread; set => m_System.m_ArcSpread = value; }
		}

		public struct SizeOverLifetimeModule
		{
			private readonly ParticleSystem m_System;

			internal SizeOverLifetimeModule(ParticleSystem system)
			{
				m_System = system;
			}

			public bool enabled { get => m_System.m_SizeEnabled; set => m_System.m_SizeEnabled = value; }
			public MinMaxCurve size { get => m_System.m_Size; set => m_System.m_Size = value; }
		}

		public struct ColorOverLifetimeModule
		{
			private readonly ParticleSystem m_System;

			internal ColorOverLifetimeModule(ParticleSystem system)
			{
				m_System = system;
			}

			public bool enabled { get => m_System.m_ColorEnabled; set => m_System.m_ColorEnabled = value; }
			public MinMaxGradient color { get => m_System.m_Color; set => m_System.m_Color = value; }
		}

		public struct RotationOverLifetimeModule
		{
			private readonly ParticleSystem m_System;

			internal RotationOverLifetimeModule(ParticleSystem system)
			{
				m_System = system;
			}

			public bool enabled { get => m_System.m_RotationEnabled; set => m_System.m_RotationEnabled = value; }
			public float xMultiplier { get => m_System.m_RotationX; set => m_System.m_RotationX = value; }
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	/// <summary>
	/// Unity's Gradient also evaluates colors and exposes its keys and mode; this one only stores
	/// what SetKeys gets.
	/// </summary>
	public class Gradient
	{
		private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			m_ColorKeys = colorKeys;
			m_AlphaKeys = alphaKeys;
		}
	}
}
