// Stand-in for the game engine's remaining components and assets (namespace UnityEngine), the
// Standard Assets image effect ColorCorrectionCurves, and the UnityScript number parsing that the
// scripts call. Plain state only, nothing is drawn or played; see README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { color = source.color; name = source.name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material instance;

		/// <summary>The first read copies the shared material and uses the copy from then on.</summary>
		public Material material
		{
			get
			{
				if (!ReferenceEquals(instance, sharedMaterial) || !instance)
					sharedMaterial = instance = sharedMaterial ? new Material(sharedMaterial) : new Material();
				return instance;
			}
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	/// <summary>Art is a blank placeholder: only the name and size are kept.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class ParticleSystem : Component
	{
		public float startLifetime = 1;
		public bool enableEmission = true;
		/// <summary>Seconds simulated since the last Play, Clear or restarting Simulate.</summary>
		[NonSerialized] public float time;
		[NonSerialized] public bool isPlaying;
		public void Play() { isPlaying = true; time = 0; }
		public void Clear() => time = 0;
		public void Simulate(float t, bool withChildren = true, bool restart = true) => time = restart ? t : time + t;
	}

	public class AnimationState
	{
		public float speed = 1;
		internal float started = float.NegativeInfinity;
	}

	/// <summary>Plays its one clip for `length` seconds of game time, scaled by the state's speed.</summary>
	public class Animation : Behaviour
	{
		public string clip = "Attack";
		public float length = 1;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
		public bool Play() { this[clip].started = Time.time; return true; }
		public bool IsPlaying(string name) => (Time.time - this[name].started) * this[name].speed < length;
	}

	public class Light : Behaviour { public float intensity = 1; }

	public class AudioSource : Behaviour { public float pitch = 1; }

	/// <summary>Text drawn at its transform's viewport position; the screen print lists it.</summary>
	public class GUIText : Behaviour
	{
		public string text = string.Empty;
		Material own;
		public Material material => own ? own : own = new Material();
	}
}

/// <summary>Stand-in for the Standard Assets image effect: 1 is full colour.</summary>
public class ColorCorrectionCurves : MonoBehaviour
{
	public float saturation = 1;
}

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static int parseInt(string s) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : 0;
		public static float parseFloat(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0;
	}
}
