// Stand-in for the Unity engine's art assets and built-in components. Art is a blank placeholder of
// the asked type; Animator, Animation, ParticleSystem and AudioSource keep their state only;
// rays from the host's pointer hit the object it names, other rays the colliders' boxes they pass
// through.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format;
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new Color[width * height];
		}
		public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); return t; } }
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * width), (int)(v * height)); }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] c) { pixels = (Color[])c.Clone(); }
		public void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
		public void Apply() { }
		public void Apply(bool mip) { }
		public void ReadPixels(Rect source, int x, int y) { }
		/// <summary>Writes the pixels in a plain form: a header with the size, then RGBA bytes.</summary>
		public byte[] EncodeToPNG()
		{
			var bytes = new List<byte>(BitConverter.GetBytes(width));
			bytes.AddRange(BitConverter.GetBytes(height));
			foreach (Color32 c in pixels.Select(p => (Color32)p)) bytes.AddRange(new[] { c.r, c.g, c.b, c.a });
			return bytes.ToArray();
		}
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 8) return false;
			int w = BitConverter.ToInt32(data, 0), h = BitConverter.ToInt32(data, 4);
			if (w <= 0 || h <= 0 || data.Length != 8 + w * h * 4) { Resize(8, 8); return true; }
			Resize(w, h);
			for (int i = 0; i < w * h; i++) pixels[i] = new Color32(data[8 + i * 4], data[9 + i * 4], data[10 + i * 4], data[11 + i * 4]);
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public struct WebCamDevice
	{
		public string name;
		public bool isFrontFacing;
	}

	/// <summary>A device camera: a back and a front one; the picture is blank, only the play state is kept.</summary>
	public class WebCamTexture : Texture
	{
		public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Back Camera" }, new WebCamDevice { name = "Front Camera", isFrontFacing = true } }; } }
		public string deviceName;
		public bool isPlaying { get; private set; }
		public WebCamTexture() { }
		public WebCamTexture(string deviceName) { this.deviceName = name = deviceName; }
		public void Play() { isPlaying = true; Debug.Log("camera " + deviceName + " playing"); }
		public void Stop() { isPlaying = false; Debug.Log("camera " + deviceName + " stopped"); }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader = Shader.Find("Standard");
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.properties) properties[p.Key] = p.Value; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		T Get<T>(string k, T d) { object v; return properties.TryGetValue(k, out v) && v is T ? (T)v : d; }
		public bool HasProperty(string k) { return true; }
		public Color GetColor(string k) { return Get(k, Color.white); }
		public void SetColor(string k, Color c) { properties[k] = c; }
		public Texture GetTexture(string k) { return Get<Texture>(k, null); }
		public void SetTexture(string k, Texture t) { properties[k] = t; }
		public float GetFloat(string k) { return Get(k, 0f); }
		public void SetFloat(string k, float f) { properties[k] = f; }
		public int GetInt(string k) { return Get(k, 0); }
		public void SetInt(string k, int i) { properties[k] = i; }
		public Vector2 GetTextureOffset(string k) { return Get(k + "_ST_offset", Vector2.zero); }
		public void SetTextureOffset(string k, Vector2 v) { properties[k + "_ST_offset"] = v; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
	}

	public class AudioClip : Object { public float length = 1f; }

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mMaterials;
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public Material[] materials { get { return mMaterials ?? (mMaterials = new[] { new Material { name = name } }); } set { mMaterials = value; } }
		public Material material { get { return materials.Length > 0 ? materials[0] : null; } set { materials = new[] { value }; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		public float GetBlendShapeWeight(int i) { float w; return weights.TryGetValue(i, out w) ? w : 0; }
		public void SetBlendShapeWeight(int i, float w) { weights[i] = w; }
		public void BakeMesh(Mesh m) { if (sharedMesh != null) { m.vertices = sharedMesh.vertices; m.uv = sharedMesh.uv; m.triangles = sharedMesh.triangles; m.bounds = sharedMesh.bounds; } }
	}
	public class TextMesh : Component { public string text = ""; public Color color = Color.white; public int fontSize; }
	/// <summary>A ray from the host's pointer (Physics.PointerCameras) hits while the pointer (EventSystem.pointed) is on the collider's object or one above it and that camera sees it (an object on a canvas is always in view, as a canvas is drawn over the camera's whole view), at its depth along the ray, its textureCoord the pointer's place across the screen; any other ray hits where it passes through the collider's box.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, Physics.PointerCameras(ray)); }
		internal bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, Camera[] pointerCameras)
		{
			hit = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			if (pointerCameras.Length > 0)
			{
				var g = EventSystems.EventSystem.pointed;
				if (g == null || !g.activeInHierarchy || !transform.IsChildOf(g.transform) || (GetComponentInParent<Canvas>() == null && !pointerCameras.Any(c => c.Sees(transform.position)))) return false;
				var tUV = new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height);
				hit = new RaycastHit { collider = this, point = transform.position, distance = Vector3.Dot(transform.position - ray.origin, ray.direction), textureCoord = tUV };
				return hit.distance <= maxDistance;
			}
			var b = bounds;
			float near = 0, far = maxDistance;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ray.direction[i]) < 1e-6f) { if (ray.origin[i] < b.min[i] || ray.origin[i] > b.max[i]) return false; continue; }
				float t1 = (b.min[i] - ray.origin[i]) / ray.direction[i], t2 = (b.max[i] - ray.origin[i]) / ray.direction[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far) return false;
			}
			var p = ray.GetPoint(near);
			var uv = new Vector2(b.size.x > 0 ? (p.x - b.min.x) / b.size.x : 0, b.size.y > 0 ? (p.y - b.min.y) / b.size.y : 0);
			hit = new RaycastHit { collider = this, point = p, distance = near, textureCoord = uv };
			return true;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one, center;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}
	/// <summary>A mesh collider called by itself stands for a face that fills the view: a ray from the pointer hits as any collider's does; any other ray hits where it starts on the screen, and that place across the screen (0..1) is the hit's textureCoord, as the pointer's would be.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public new bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			var cameras = Physics.PointerCameras(ray);
			if (cameras.Length > 0) return base.Raycast(ray, out hit, maxDistance, cameras);
			hit = new RaycastHit();
			var p = Camera.main.WorldToScreenPoint(ray.origin);
			var uv = new Vector2(p.x / Screen.width, p.y / Screen.height);
			if (!enabled || !gameObject.activeInHierarchy || uv.x < 0 || uv.x > 1 || uv.y < 0 || uv.y > 1) return false;
			hit = new RaycastHit { collider = this, point = ray.origin, distance = Vector3.Distance(ray.origin, transform.position), textureCoord = uv };
			return true;
		}
	}
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Vector2 textureCoord;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
	public static class Physics
	{
		/// <summary>The cameras that place the host's pointer where the ray starts (ScreenPointToRay or ScreenToWorldPoint of Input.mousePosition); none for any other ray.</summary>
		public static Camera[] PointerCameras(Ray ray)
		{
			return Object.FindObjectsOfType<Camera>().Where(c => Vector3.Distance(c.ScreenToWorldPoint(Input.mousePosition), ray.origin) < 1e-3f).ToArray();
		}
		/// <summary>A ray from the host's pointer hits the object the pointer names (EventSystem.pointed), if it holds an enabled collider on a layer of the mask; any other ray hits the boxes it passes through, nearest first.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			var hits = RaycastAll(ray, maxDistance, layerMask);
			hit = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, -1); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, -1); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var g = EventSystems.EventSystem.pointed;
			var cameras = PointerCameras(ray);
			var colliders = cameras.Length > 0 ? (g != null && g.activeInHierarchy ? g.GetComponents<Collider>().Where(x => x.enabled).Take(1) : new Collider[0]) : Object.FindObjectsOfType<Collider>();
			var hits = new List<RaycastHit>();
			foreach (var c in colliders.Where(x => (layerMask & (1 << x.gameObject.layer)) != 0))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, maxDistance, cameras)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		/// <summary>As Raycast, within the segment's length.</summary>
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit)
		{
			return Raycast(new Ray(start, (end - start).normalized), out hit, Vector3.Distance(start, end));
		}
	}
	public class Light : Behaviour { public Color color = Color.white; public float intensity = 1; }

	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }
		public static Camera current { get { return main; } }
		public float fieldOfView = 60f;
		public float depth;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);
		public void Render() { }
		public Vector3 WorldToScreenPoint(Vector3 p) { p -= transform.position; return new Vector3(p.x * 100 + Screen.width / 2f, p.y * 100 + Screen.height / 2f, p.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return transform.position + new Vector3((p.x - Screen.width / 2f) / 100, (p.y - Screen.height / 2f) / 100, p.z); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), transform.forward); }
		/// <summary>Whether the point lies in front of the camera and within its view: the screen as placed at the camera (a pixel a hundredth of a unit), widening with the field of view in depth.</summary>
		internal bool Sees(Vector3 p)
		{
			var d = p - transform.position;
			float depth = Vector3.Dot(d, transform.forward), spread = depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return depth > 0 && Math.Abs(d.y) <= Screen.height / 200f + spread && Math.Abs(d.x) <= Screen.width / 200f + spread * Screen.width / Screen.height;
		}
	}
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
		public Vector3 GetPoint(float d) { return origin + direction * d; }
	}

	/// <summary>
	/// What a controller asset would say: each state's length (one second if not named), its clip
	/// and its transitions on a bool parameter (from "Any" or a named state).
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		public readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
		public readonly List<string[]> transitions = new List<string[]>();
		public RuntimeAnimatorController Transition(string from, string parameter, string to) { transitions.Add(new[] { from, parameter, to }); return this; }
		public RuntimeAnimatorController Length(string state, float seconds) { lengths[state] = seconds; return this; }
		internal float LengthOf(string state) { float l; return lengths.TryGetValue(state, out l) ? l : 1f; }
		public readonly Dictionary<string, string> clips = new Dictionary<string, string>();
		public RuntimeAnimatorController Clip(string state, string clip) { clips[state] = clip; return this; }
		internal string ClipOf(string state) { string c; return clips.TryGetValue(state, out c) ? c : state; }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		internal float time;
		public float length { get; internal set; }
		public bool IsName(string name) { return name == state || name == "Base Layer." + state; }
		public bool IsTag(string tag) { return tag == state; }
		public float normalizedTime { get { return length <= 0 ? 1 : time / length; } }
		public int fullPathHash { get { return ("Base Layer." + state).GetHashCode(); } }
	}

	public struct AnimatorClipInfo { public AnimationClip clip; }

	/// <summary>Keeps the current state and the parameters; a state lasts its controller's length (else one second), then goes back to Idle; a true bool parameter takes its controller's transition from the frame after it was set, as after the engine's animation pass.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<string, float> changed = new Dictionary<string, float>();
		string state = "Idle";
		float started;
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public string CurrentState { get { return state; } }
		public void Play(string stateName) { Play(stateName, 0, 0); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			state = stateName.StartsWith("Base Layer.") ? stateName.Substring(11) : stateName;
			started = Time.time - normalizedTime;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			var c = runtimeAnimatorController;
			float length = c != null ? c.LengthOf(state) : 1f;
			if (state != "Idle" && Time.time - started >= length) { state = "Idle"; started = Time.time; }
			if (c != null)
				foreach (var t in c.transitions)
					if ((t[0] == "Any" || t[0] == state) && t[2] != state && Holds(t[1])) { Play(t[2]); break; }
			length = c != null ? c.LengthOf(state) : 1f;
			return new AnimatorStateInfo { state = state, time = Time.time - started, length = length };
		}
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer)
		{
			var state = GetCurrentAnimatorStateInfo(layer).state;
			return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = runtimeAnimatorController != null ? runtimeAnimatorController.ClipOf(state) : state } } };
		}
		T Get<T>(string k) { object v; return parameters.TryGetValue(k, out v) && v is T ? (T)v : default(T); }
		public void SetFloat(string k, float v) { parameters[k] = v; }
		public float GetFloat(string k) { return Get<float>(k); }
		public void SetBool(string k, bool v) { if (GetBool(k) != v) changed[k] = Time.time; parameters[k] = v; }
		bool SetBefore(string k) { float t; return !changed.TryGetValue(k, out t) || t < Time.time; }
		public bool GetBool(string k) { return Get<bool>(k); }
		public void SetInteger(string k, int v) { if (GetInteger(k) != v) changed[k] = Time.time; parameters[k] = v; }
		bool Holds(string condition)
		{
			int i = condition.IndexOf('=');
			if (i < 0) return GetBool(condition) && SetBefore(condition);
			string k = condition.Substring(0, i);
			return GetInteger(k).ToString() == condition.Substring(i + 1) && SetBefore(k);
		}
		public int GetInteger(string k) { return Get<int>(k); }
		public void SetTrigger(string k) { parameters[k] = true; Play(k); }
		public void Update(float dt) { }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public class AnimationClip : Object { public float length = 1f; public WrapMode wrapMode; }
	public class AnimationState
	{
		public string name;
		public float speed = 1f, time, weight = 1f;
		public WrapMode wrapMode;
		public AnimationClip clip;
		public bool enabled;
		public float length { get { return clip != null ? clip.length : 1f; } }
		public float normalizedTime { get { return length <= 0 ? 0 : time / length; } set { time = value * length; } }
	}

	/// <summary>Keeps which clip plays; its state's time goes with game time times its speed (0 holds it, still playing); a clip that neither loops nor clamps forever stops and rewinds at its end, as does Stop.</summary>
	public class Animation : Behaviour, System.Collections.IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;
		float tickedAt;
		public AnimationClip clip;
		public WrapMode wrapMode;
		public AnimationState this[string name] { get { Tick(); return State(name); } }
		AnimationState State(string name)
		{
			AnimationState s;
			if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
			return s;
		}
		void Tick()
		{
			float dt = Time.time - tickedAt;
			tickedAt = Time.time;
			if (playing == null) return;
			var s = State(playing);
			s.time += dt * s.speed;
			var mode = s.wrapMode != WrapMode.Default ? s.wrapMode : s.clip.wrapMode != WrapMode.Default ? s.clip.wrapMode : wrapMode;
			if (mode != WrapMode.Loop && mode != WrapMode.ClampForever && s.time >= s.length) { s.time = 0; playing = null; }
		}
		public System.Collections.IEnumerator GetEnumerator() { Tick(); return states.Values.ToList().GetEnumerator(); }
		public bool isPlaying { get { Tick(); return playing != null; } }
		public bool IsPlaying(string name) { Tick(); return playing == name; }
		public bool Play() { return Play(clip != null ? clip.name : "Default"); }
		public bool Play(string name)
		{
			Tick();
			if (playing != name) { if (playing != null) State(playing).time = 0; playing = name; State(name).time = 0; }
			State(name).enabled = true;
			return true;
		}
		public void Stop() { Tick(); playing = null; Rewind(); }
		public void Stop(string name) { Tick(); if (playing == name) playing = null; Rewind(name); }
		public void Rewind() { foreach (var s in states.Values) s.time = 0; }
		public void Rewind(string name) { State(name).time = 0; }
		public AnimationClip GetClip(string name) { return State(name).clip; }
		public void AddClip(AnimationClip c, string name) { State(name).clip = c; }
		public int GetClipCount() { return states.Count; }
	}

	/// <summary>Keeps whether it plays and its settings.</summary>
	public class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying { get { return playing; } }
		public bool playOnAwake = true;
		public bool loop = true;
		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing = true; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public bool IsAlive() { return playing; }
		public bool IsAlive(bool withChildren) { return playing; }
	}

	/// <summary>Keeps the clip and whether it plays; playing writes a log line.</summary>
	public class AudioSource : Behaviour
	{
		bool playing;
		public AudioClip clip;
		public float volume = 1f, time, spread;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; Debug.Log("AudioSource.Play " + (clip != null ? clip.name : name)); }
		public void Play(ulong delay) { Play(); }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void UnPause() { playing = true; }
	}

	/// <summary>Reads local files only; the host has no network. Its texture is named after the file.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public readonly string url;
		public byte[] bytes;
		public string error;
		public WWW(string url)
		{
			this.url = url;
			var path = url.StartsWith("file://") ? url.Substring(7) : url;
			try { bytes = System.IO.File.ReadAllBytes(path); } catch (Exception e) { error = e.Message; bytes = new byte[0]; }
		}
		public override bool keepWaiting { get { return false; } }
		public float progress { get { return 1f; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { var t = new Texture2D(2, 2) { name = System.IO.Path.GetFileNameWithoutExtension(url) }; t.LoadImage(bytes); return t; } }
		public void LoadImageIntoTexture(Texture2D t) { t.LoadImage(bytes); }
		public AssetBundle assetBundle { get; private set; }
		WWW(string url, AssetBundle bundle) { this.url = url; bytes = new byte[0]; assetBundle = bundle; }
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, new AssetBundle(url)); }
		public void Dispose() { }
	}

	/// <summary>
	/// No bundle files exist: a bundle holds a blank asset named after its file, of the kind its
	/// folder names: "icons" a Texture2D, "materials" a Material with a white texture, anything else a mesh object
	/// with a SkinnedMeshRenderer and a blank mesh of that name.
	/// </summary>
	public class AssetBundle : Object
	{
		/// <summary>The components, besides its renderer, that a model of that name comes with; the host names them.</summary>
		public static Func<string, Type[]> ModelComponents = name => new Type[0];
		readonly Object[] assets;
		public Object mainAsset { get; private set; }
		internal AssetBundle(string url)
		{
			var parts = url.Replace('\\', '/').TrimEnd('/').Split('/');
			name = parts[parts.Length - 1];
			var folder = parts.Length > 1 ? parts[parts.Length - 2] : "";
			if (folder == "icons") mainAsset = new Texture2D(64, 64) { name = name };
			else if (folder == "materials") { var t = Texture2D.whiteTexture; t.name = name; mainAsset = new Material { name = name, mainTexture = t }; }
			else
			{
				var g = new GameObject(name);
				Engine.roots.Remove(g);
				g.activeSelf_ = false;
				mainAsset = g.AddComponent<SkinnedMeshRenderer>();
				((SkinnedMeshRenderer)mainAsset).sharedMesh = new Mesh { name = name };
				foreach (var t in ModelComponents(name)) g.AddComponent(t);
			}
			assets = new[] { mainAsset };
		}
		public T[] LoadAllAssets<T>() where T : Object { return assets.OfType<T>().ToArray(); }
		public void Unload(bool all) { }
	}
}

namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public bool isTrigger;
		public Vector3 center;
		public float radius = 0.5f, height = 1f;
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}

	/// <summary>Android's Java bridge: does nothing off Android.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public T Call<T>(string method, params object[] args) { return Blank<T>(); }
		public void Call(string method, params object[] args) { }
		public T CallStatic<T>(string method, params object[] args) { return Blank<T>(); }
		public void CallStatic(string method, params object[] args) { }
		public T GetStatic<T>(string field) { return Blank<T>(); }
		static T Blank<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T); }
		public T Get<T>(string field) { return default(T); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
