// Stand-in for the Unity engine (UnityEngine): the animator with its clip events, audio,
// particles, rigidbodies and colliders (no physics is simulated: the host reports contacts),
// meshes, materials, text meshes, scriptable objects and JsonUtility. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

		public AnimationEvent[] events { get { return clipEvents.ToArray(); } }

		public void AddEvent(AnimationEvent evt) { clipEvents.Add(evt); }
	}

	public struct AnimatorStateInfo
	{
		internal string state;

		public bool IsName(string name) { return state == name; }
	}

	/// <summary>
	/// Named states, each with the clip that the host gives it. An enabled animator moves its state
	/// on each frame, fires the clip's events that it passes and holds at the clip's end.
	/// </summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		string state = "New State";
		float normalizedTime;
		bool stopped;

		/// <summary>The host's part: the controller's states and their clips.</summary>
		public void AddState(string name, AnimationClip clip) { states[name] = clip; }

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			state = stateName;
			this.normalizedTime = normalizedTime;
			stopped = false;
		}

		public void Stop() { stopped = true; }

		public void SetBool(string name, bool value) { bools[name] = value; }

		public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { state = state };
		}

		internal void Tick(float deltaTime)
		{
			if (stopped || !states.TryGetValue(state, out AnimationClip clip) || clip.length <= 0)
				return;
			float from = normalizedTime, to = Math.Min(1f, from + deltaTime * speed / clip.length);
			if (to <= from)
				return;
			normalizedTime = to;
			string playing = state;
			foreach (AnimationEvent e in clip.events.OrderBy(e => e.time))
			{
				float at = e.time / clip.length;
				if (at > from && at <= to)
				{
					gameObject.SendMessage(e.functionName);
					if (state != playing || normalizedTime != to || !gameObject.activeInHierarchy)
						return;
				}
			}
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;

		/// <summary>What it played, for the host to read.</summary>
		[NonSerialized] public List<AudioClip> played = new List<AudioClip>();

		public void Play() { played.Add(clip); }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play(bool withChildren = true) { isPlaying = true; }

		public void Stop() { isPlaying = false; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }

		public void Sleep() { velocity = Vector3.zero; }
	}

	public class PhysicMaterial : Object { }

	public class Collider : Component
	{
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	/// <summary>A contact, made by the host as the physics engine would report it.</summary>
	public class Collision
	{
		public Collision(GameObject other, Vector3 impulse)
		{
			gameObject = other;
			this.impulse = impulse;
		}

		public GameObject gameObject { get; private set; }
		public Transform transform { get { return gameObject.transform; } }
		public Vector3 impulse { get; private set; }
	}

	public class Mesh : Object { }

	public class Material : Object { }

	public class Sprite : Object { }

	public class Font : Object
	{
		public Material material { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter }

	/// <summary>Comes with its renderer, as in Unity.</summary>
	public class TextMesh : Component
	{
		public string text { get; set; }
		public Font font { get; set; }
		public TextAnchor anchor { get; set; }
		public int fontSize { get; set; }
		public Color32 color { get; set; }

		internal override void Attached()
		{
			if (gameObject.GetComponent<Renderer>() == null)
				gameObject.AddComponent<MeshRenderer>();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
	}

	/// <summary>The alpha of a UI graphic; a cross-fade is worked out from the clock when it is read.</summary>
	public class CanvasRenderer
	{
		float from = 1f, to = 1f;
		double start, duration;
		bool unscaled;

		public void SetAlpha(float alpha)
		{
			from = to = alpha;
			duration = 0;
		}

		public float GetAlpha()
		{
			if (duration <= 0)
				return to;
			double t = Math.Min(1, ((unscaled ? Time.realtime : Time.timeAsDouble) - start) / duration);
			return from + (to - from) * (float)t;
		}

		internal void CrossFade(float alpha, float seconds, bool ignoreTimeScale)
		{
			from = GetAlpha();
			to = alpha;
			unscaled = ignoreTimeScale;
			start = ignoreTimeScale ? Time.realtime : Time.timeAsDouble;
			duration = seconds;
		}
	}

	/// <summary>Public and [SerializeField] fields, never [NonSerialized] ones or properties; handed on to Newtonsoft.Json.</summary>
	public static class JsonUtility
	{
		static JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace
		};

		public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, settings);
		}

		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
					.Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				return property;
			}
		}
	}
}
