// Stand-in for Unity's legacy Animation, NavMeshAgent and audio (Unity can't be had here):
// Animation plays named clips for their length (a Once clip ends and its state turns off) and
// moves the transforms its clips have position curves for,
// NavMeshAgent goes straight to its destination at its speed, and audio keeps state (a clip
// "plays" for its length). Nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length = 1;
		public WrapMode wrapMode;
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
		internal readonly List<KeyValuePair<string, AnimationCurve>> curves = new List<KeyValuePair<string, AnimationCurve>>();
		// The level table's stand-in for animated bones: a curve of localPosition.x/y/z of the child at the path.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { curves.Add(new KeyValuePair<string, AnimationCurve>(relativePath + "|" + propertyName, curve)); }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		// Straight lines between the keys.
		public float Evaluate(float t)
		{
			int i = 0;
			while (i < keys.Length && keys[i].time < t) i++;
			if (i == 0 || i == keys.Length) return keys[Math.Min(i, keys.Length - 1)].value;
			Keyframe a = keys[i - 1], b = keys[i];
			return a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
		}
	}

	public class AnimationState
	{
		internal Animation owner;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled;
		public float speed = 1;
		public float time;
		public float weight;
		public int layer;
		public WrapMode wrapMode;
		public float length { get { return clip.length; } }
		/// <summary>
		/// Does nothing here; in Unity it limits the state to that transform and its children.
		/// </summary>
		public void AddMixingTransform(Transform mix) { }
		public void AddMixingTransform(Transform mix, bool recursive) { }
		internal WrapMode Wrap { get { var w = wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode; return w != WrapMode.Default ? w : clip.wrapMode; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;
		internal override void OnAdded() { Ticker.all.Add(this); }
		internal override void OnDestroyed() { Ticker.all.Remove(this); base.OnDestroyed(); }

		// The level table gives the clips; a clip it leaves out plays for one second.
		public void AddClip(AnimationClip c, string name)
		{
			var s = states.FirstOrDefault(x => x.name == name);
			if (s == null) states.Add(s = new AnimationState { owner = this, name = name });
			s.clip = c;
		}
		/// <summary>
		/// An unknown name adds a one-second state here, so the indexer, Play and Blend always find
		/// one; in Unity the indexer gives null for a name with no clip.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				var s = states.FirstOrDefault(x => x.name == name);
				if (s == null) AddClip(new AnimationClip(name, 1), name);
				return states.First(x => x.name == name);
			}
		}
		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
		internal override void AfterClone(Component source)
		{
			var src = (Animation)source;
			foreach (var s in src.states) { AddClip(s.clip, s.name); var n = this[s.name]; n.speed = s.speed; n.layer = s.layer; n.wrapMode = s.wrapMode; }
		}

		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { var s = states.FirstOrDefault(x => x.name == name); return s != null && s.enabled; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			var s = this[name];
			foreach (var o in states) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.weight = 0; }
			if (!s.enabled) s.time = 0; // a playing clip goes on, as in Unity
			s.enabled = true; s.weight = 1;
			return true;
		}
		/// <summary>
		/// The fade time is ignored and the clip switches in at full weight at once, where Unity
		/// blends the weights over fade seconds.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fade) { Play(name); }
		public void CrossFade(string name, float fade, PlayMode mode) { Play(name, mode); }
		public void Blend(string name) { Blend(name, 1, 0.3f); }
		public void Blend(string name, float weight) { Blend(name, weight, 0.3f); }
		/// <summary>
		/// The weight is set at once here; Unity moves it there over fade seconds.
		/// </summary>
		public void Blend(string name, float weight, float fade) { var s = this[name]; if (!s.enabled) s.time = 0; s.enabled = true; s.weight = weight; }
		public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { var s = states.FirstOrDefault(x => x.name == name); if (s != null) { s.enabled = false; s.time = 0; } }

		internal void Tick(float dt)
		{
			foreach (var s in states)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				var w = s.Wrap;
				if ((w == WrapMode.Once || w == WrapMode.Default) && (s.time >= s.length || s.time < 0)) { s.enabled = false; s.time = 0; }
				else if (w == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0, s.length);
				if (s.enabled) Sample(s.clip, s.length > 0 ? s.time % s.length : 0);
			}
		}

		void Sample(AnimationClip c, float t)
		{
			foreach (var kv in c.curves)
			{
				var at = kv.Key.Split('|');
				var tr = at[0] == "" ? transform : transform.Find(at[0]);
				if (tr == null) continue;
				var p = tr.localPosition;
				p[at[1][at[1].Length - 1] - 'x'] = kv.Value.Evaluate(t);
				tr.localPosition = p;
			}
		}
		internal override void Wake()
		{
			bool first = !awoken;
			base.Wake();
			if (first && playAutomatically && clip != null) Play(clip.name);
		}
	}

	// Per-frame work of the engine's own components (animations, agents).
	internal static class Ticker
	{
		internal static readonly List<Behaviour> all = new List<Behaviour>();
		internal static void Tick()
		{
			foreach (var b in all.ToList())
			{
				if (!b.IsLive) continue;
				var a = b as Animation;
				if (a != null) a.Tick(Time.deltaTime);
				var n = b as NavMeshAgent;
				if (n != null) n.Tick(Time.deltaTime);
			}
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool updateRotation = true;
		public bool updatePosition = true;
		public float radius = 0.5f;
		public float height = 2;
		public bool isStopped;
		Vector3 dest;
		bool hasDest;
		public Vector3 velocity { get; private set; }
		internal override void OnAdded() { Ticker.all.Add(this); }
		internal override void OnDestroyed() { Ticker.all.Remove(this); base.OnDestroyed(); }

		public bool SetDestination(Vector3 target) { dest = target; hasDest = true; return true; }
		public void Stop() { isStopped = true; velocity = Vector3.zero; }
		public void Stop(bool stopUpdates) { Stop(); }
		public void Resume() { isStopped = false; }

		/// <summary>
		/// Walks straight along the ground plane at full speed with no path, obstacles,
		/// acceleration or turn rate, unlike Unity's agent, which follows a NavMesh path.
		/// </summary>
		internal void Tick(float dt)
		{
			velocity = Vector3.zero;
			if (!hasDest || isStopped) return;
			var pos = transform.position;
			var to = new Vector3(dest.x - pos.x, 0, dest.z - pos.z);
			float dist = to.magnitude;
			if (dist <= Math.Max(stoppingDistance, 0.01f)) return;
			float stepLen = Math.Min(speed * dt, dist - stoppingDistance);
			if (stepLen <= 0) return;
			var dir = to / dist;
			velocity = dir * speed;
			if (updatePosition) transform.position = pos + dir * stepLen;
			if (updateRotation) transform.rotation = Quaternion.LookRotation(dir);
		}
	}

	public enum AudioRolloffMode { Logarithmic }

	public class AudioClip : Object
	{
		public float length = 1;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1;
		public float volume = 1;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		public float minDistance = 1;
		public float maxDistance = 500;
		public AudioRolloffMode rolloffMode;
		float started = -1;
		public int playCount { get; private set; }
		public void Play() { started = Time.realtimeSinceStartup; playCount++; }
		/// <summary>
		/// The delay is ignored and the clip starts at once, where Unity waits that many samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { started = -1; }
		/// <summary>
		/// Setting time does nothing here, unlike Unity, which seeks in the clip.
		/// </summary>
		public float time { get { return isPlaying ? Time.realtimeSinceStartup - started : 0; } set { } }
		public bool isPlaying
		{
			get { return started >= 0 && clip != null && (loop || (Time.realtimeSinceStartup - started) * Math.Max(Math.Abs(pitch), 0.01f) < clip.length); }
		}
		internal override void Wake()
		{
			bool first = !awoken;
			base.Wake();
			if (first && playOnAwake && clip != null) Play();
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
		public static bool pause;
	}
}
