// Stand-in for the engine's animation: curves evaluate for real; Animation/Animator keep their clips, states and parameters over simulated time and move nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> list = new List<Keyframe>();
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { list.AddRange(keys); Sort(); }
		public Keyframe this[int i] => list[i];
		public int length => list.Count;
		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;
		public Keyframe[] keys { get => list.ToArray(); set { list = new List<Keyframe>(value); Sort(); } }
		void Sort() => list.Sort((a, b) => a.time.CompareTo(b.time));
		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		/// <summary>
		/// Adds a key even where one already has that time; Unity returns -1 and adds nothing in
		/// that case.
		/// </summary>
		public int AddKey(Keyframe k) { list.Add(k); Sort(); return list.IndexOf(k); }
		public void RemoveKey(int index) => list.RemoveAt(index);
		public int MoveKey(int index, Keyframe k) { list.RemoveAt(index); return AddKey(k); }

		// キーの間はエルミート補間 (接線が直線の傾きなら直線、0 なら滑らか)
		public float Evaluate(float time)
		{
			if (list.Count == 0) return 0f;
			// Outside the keys this always clamps to the first or last value; preWrapMode and
			// postWrapMode are ignored, unlike Unity, which loops or ping-pongs for them.
			if (list.Count == 1 || time <= list[0].time) return list[0].value;
			Keyframe last = list[list.Count - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (list[i].time < time) i++;
			Keyframe a = list[i - 1], b = list[i];
			float dt = b.time - a.time;
			if (dt <= 0) return b.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, s), new Keyframe(timeEnd, valueEnd, s, 0));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
			=> new AnimationCurve(new Keyframe(timeStart, valueStart, 0, 0), new Keyframe(timeEnd, valueEnd, 0, 0));
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
			=> new AnimationCurve(new Keyframe(timeStart, value, 0, 0), new Keyframe(timeEnd, value, 0, 0));
	}

	public class AnimationClip : Object
	{
		public AnimationClip() { }
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
		public bool empty => length <= 0;
		/// <summary>
		/// Only extends length to the curve's last key time; the curve itself is dropped, whereas
		/// Unity stores it on the clip.
		/// </summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { if (curve != null && curve.length > 0) length = Math.Max(length, curve[curve.length - 1].time); }
	}

	public class AnimationState
	{
		internal float startTime;
		internal bool playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get => playing; set => playing = value; }
		public float weight { get; set; } = 1f;
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length => clip != null ? clip.length : 0f;
		public float time { get => playing ? (Time.time - startTime) * speed : 0f; set => startTime = Time.time - (speed != 0 ? value / speed : 0); }
		public float normalizedTime { get => length > 0 ? time / length : 1f; set => time = value * length; }
		internal bool Running => playing && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length);
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }

		AnimationState Find(string n) => states.Find(s => s.name == n);
		// シーンファイルが無いので、名前で求められた状態はその場で作る
		public AnimationState this[string name] { get { var s = Find(name); if (s == null) { s = new AnimationState { name = name, clip = new AnimationClip { name = name } }; states.Add(s); } return s; } }
		public int GetClipCount() => states.Count;
		public AnimationClip GetClip(string name) => Find(name)?.clip;
		public void AddClip(AnimationClip c, string newName) { var s = Find(newName); if (s == null) states.Add(new AnimationState { name = newName, clip = c, wrapMode = c.wrapMode }); else s.clip = c; }
		public void RemoveClip(string n) => states.RemoveAll(s => s.name == n);
		public void RemoveClip(AnimationClip c) => states.RemoveAll(s => ReferenceEquals(s.clip, c));

		public bool isPlaying { get { foreach (var s in states) if (s.Running) return true; return false; } }
		public bool IsPlaying(string name) { var s = Find(name); return s != null && s.Running; }
		public bool Play() => clip != null ? Play(clip.name) : states.Count > 0 && Play(states[0].name);
		public bool Play(PlayMode mode) => Play();
		public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
		/// <summary>
		/// Always returns true and stops every state whatever the layer or mode; Unity returns
		/// false for an unknown name and leaves other layers playing under StopSameLayer.
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			var st = this[animation];
			foreach (var s in states) s.playing = false;
			st.playing = true; st.startTime = Time.time;
			return true;
		}
		/// <summary>
		/// Plays at once with no fade, unlike Unity.
		/// </summary>
		public void CrossFade(string animation) => Play(animation);
		public void CrossFade(string animation, float fadeLength) => Play(animation);
		public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation);
		public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
		public AnimationState PlayQueued(string animation, QueueMode q) => PlayQueued(animation);
		public void Blend(string animation) => Play(animation);
		public void Blend(string animation, float targetWeight) => Play(animation);
		public void Stop() { foreach (var s in states) s.playing = false; }
		public void Stop(string name) { var s = Find(name); if (s != null) s.playing = false; }
		public void Rewind() { foreach (var s in states) s.startTime = Time.time; }
		public void Rewind(string name) { var s = Find(name); if (s != null) s.startTime = Time.time; }
		public void Sample() { }
		public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		internal float len, elapsed;
		internal bool looping;
		public int fullPathHash => Animator.StringToHash(stateName ?? "");
		public int shortNameHash => fullPathHash;
		public int nameHash => fullPathHash;
		public int tagHash => 0;
		public float length => len;
		public float speed => 1f;
		public float speedMultiplier => 1f;
		public bool loop => looping;
		public float normalizedTime => len > 0 ? elapsed / len : 1f;
		public bool IsName(string name) => stateName != null && (stateName == name || stateName.EndsWith("." + name) || name.EndsWith("." + stateName));
		public bool IsTag(string tag) => false;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly HashSet<string> triggers = new HashSet<string>();
		string stateName = "";
		float stateStart;
		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public bool isInitialized => true;
		public bool hasBoundPlayables => runtimeAnimatorController != null;
		public int layerCount => 1;

		/// <summary>
		/// Not Unity's hash, so ids copied from a Unity build will not match these values.
		/// </summary>
		public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }

		/// <summary>
		/// A trigger stays set until ResetTrigger or Rebind; Unity clears it when a transition uses
		/// it.
		/// </summary>
		public void SetTrigger(string name) => triggers.Add(name);
		public void SetTrigger(int id) => triggers.Add("#" + id);
		public void ResetTrigger(string name) => triggers.Remove(name);
		public void ResetTrigger(int id) => triggers.Remove("#" + id);
		internal bool IsTriggerSet(string name) => triggers.Contains(name);
		public void SetBool(string name, bool v) => parameters[name] = v;
		/// <summary>
		/// Ids are stored under "#" plus the number, so a name and its StringToHash id are two
		/// separate parameters here but one in Unity.
		/// </summary>
		public void SetBool(int id, bool v) => parameters["#" + id] = v;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
		public bool GetBool(int id) => GetBool("#" + id);
		public void SetInteger(string name, int v) => parameters[name] = v;
		public void SetInteger(int id, int v) => parameters["#" + id] = v;
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
		public int GetInteger(int id) => GetInteger("#" + id);
		public void SetFloat(string name, float v) => parameters[name] = v;
		public void SetFloat(string name, float v, float dampTime, float deltaTime) => parameters[name] = v;
		public void SetFloat(int id, float v) => parameters["#" + id] = v;
		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
		public float GetFloat(int id) => GetFloat("#" + id);

		public void Play(string stateName) => Play(stateName, -1, 0f);
		public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime) { this.stateName = stateName; stateStart = Time.time - normalizedTime; }
		public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
		public void CrossFade(string stateName, float transitionDuration, int layer) => Play(stateName, layer);
		public void CrossFadeInFixedTime(string stateName, float transitionDuration) => Play(stateName);
		/// <summary>
		/// Every state reports a length of 1 second and no loop, so 2.5 s after Play at speed 1
		/// normalizedTime is 2.5, whatever the clip.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = stateName, len = 1f, elapsed = (Time.time - stateStart) * speed };
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = "", len = 1f };
		public bool IsInTransition(int layerIndex) => false;
		public void Rebind() { parameters.Clear(); triggers.Clear(); stateName = ""; }
		public void Update(float deltaTime) { }
		public float GetLayerWeight(int layerIndex) => 1f;
		public void SetLayerWeight(int layerIndex, float weight) { }
	}
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
}
