// Stand-in for Unity's rendering side (Unity can't be had here): nothing is drawn. Renderers,
// materials, lights, particles and texts keep their state; text changes are printed, one line each;
// cameras project points and rays with one simple perspective/orthographic model; each frame every
// enabled camera "renders", sending OnWillRenderObject to the visible objects it sees.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 64, height = 64;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new Shader, even for an unknown name; Unity's Shader.Find returns null
		/// when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Shader shader;
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material() { }
		public Material(Material source)
		{
			name = source.name; color = source.color; mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale; shader = source.shader;
			foreach (var kv in source.props) props[kv.Key] = kv.Value;
		}
		public void SetTextureOffset(string prop, Vector2 offset) { if (prop == "_MainTex") mainTextureOffset = offset; else props[prop + "_ST"] = offset; }
		public void SetFloat(string prop, float f) { props[prop] = f; }
		public float GetFloat(string prop) { object v; return props.TryGetValue(prop, out v) ? (float)v : 0; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared = new Material();
		bool own;
		public Material material
		{
			get { if (!own) { shared = new Material(shared); own = true; } return shared; }
			set { shared = value; own = true; }
		}
		/// <summary>
		/// Only checks enabled and active; Unity's isVisible is true only while some camera
		/// actually renders the object.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		/// <summary>
		/// A box the size of the object's scale at its position; Unity's renderer bounds come from
		/// the mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal override void AfterClone(Component source) { own = false; }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public enum LightType { Spot, Point }
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public LightType type = LightType.Point;
	}

	// Particles: state only; a burst plays for its duration unless it loops.
	public class ParticleSystem : Component
	{
		public float duration = 1;
		public bool loop;
		float playStart = -1;
		public int playCount { get; private set; }
		public void Play() { Play(true); }
		/// <summary>
		/// withChildren is ignored, so child particle systems never start, unlike Unity when it is
		/// true.
		/// </summary>
		public void Play(bool withChildren) { playStart = Time.time; playCount++; }
		public void Stop() { playStart = -1; }
		public void Stop(bool withChildren) { Stop(); }
		public bool isPlaying { get { return playStart >= 0 && (loop || Time.time - playStart < duration); } }
	}

	public static class TextOut
	{
		// Prints a text change, one line, so a run can be read.
		public static void Changed(Component owner, string value) { Engine.Log("[text] " + owner.name + ": " + value); }
	}

	public class GUIText : Behaviour
	{
		string _text = "";
		public Color color = Color.white;
		public string text { get { return _text; } set { value = value ?? ""; if (value != _text) { _text = value; TextOut.Changed(this, value); } } }
	}

	public class TextMesh : Component
	{
		string _text = "";
		public Color color = Color.white;
		public string text { get { return _text; } set { value = value ?? ""; if (value != _text) { _text = value; TextOut.Changed(this, value); } } }
	}

	public class GUISkin : Object { }
	public class GUIStyle
	{
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public class TerrainData : Object
	{
		public Vector3 size = new Vector3(2000, 600, 2000);
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData = new TerrainData();
		public float detailObjectDensity = 1;
		public Vector3 size { get { return terrainData.size; } }
		public static Terrain activeTerrain { get { return FindObjectOfType<Terrain>(); } }
	}

	public enum CameraClearFlags { Skybox = 1, Depth = 3 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public bool orthographic;
		public float orthographicSize = 5;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0, 0, 1, 1);
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }
		public int pixelWidth { get { return (int)(rect.width * Screen.width); } }
		public int pixelHeight { get { return (int)(rect.height * Screen.height); } }

		public static Camera main { get { return Engine.Objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); } }
		public static Camera current { get; internal set; }

		float Tan { get { return (float)Math.Tan(fieldOfView * Math.PI / 360); } }

		// Viewport (0..1) to a camera-space point at depth z.
		Vector3 Local(float vx, float vy, float z)
		{
			float x = 2 * vx - 1, y = 2 * vy - 1;
			if (orthographic) return new Vector3(x * orthographicSize * aspect, y * orthographicSize, z);
			return new Vector3(x * Tan * aspect * z, y * Tan * z, z);
		}
		Vector2 ToViewport(Vector3 screen) { return new Vector2((screen.x - rect.x * Screen.width) / pixelWidth, (screen.y - rect.y * Screen.height) / pixelHeight); }
		Vector3 ToScreen(Vector3 viewport) { return new Vector3(viewport.x * pixelWidth + rect.x * Screen.width, viewport.y * pixelHeight + rect.y * Screen.height, viewport.z); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			var t = transform;
			if (orthographic) return new Ray(t.position + t.rotation * Local(v.x, v.y, nearClipPlane), t.forward);
			var near = t.position + t.rotation * Local(v.x, v.y, nearClipPlane);
			return new Ray(near, near - t.position);
		}
		public Ray ScreenPointToRay(Vector3 s) { var v = ToViewport(s); return ViewportPointToRay(new Vector3(v.x, v.y, 0)); }
		public Vector3 ViewportToWorldPoint(Vector3 v) { return transform.position + transform.rotation * Local(v.x, v.y, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { var v = ToViewport(s); return ViewportToWorldPoint(new Vector3(v.x, v.y, s.z)); }
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			if (orthographic) return new Vector3((l.x / (orthographicSize * aspect) + 1) / 2, (l.y / orthographicSize + 1) / 2, l.z);
			if (Math.Abs(l.z) < 1e-6f) l.z = 1e-6f;
			return new Vector3((l.x / (Tan * aspect * l.z) + 1) / 2, (l.y / (Tan * l.z) + 1) / 2, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { return ToScreen(WorldToViewportPoint(p)); }

		// Some part of the box lies between the near and far clip planes.
		bool InDepth(Bounds b)
		{
			float min = float.MaxValue, max = float.MinValue;
			for (int i = 0; i < 8; i++)
			{
				var c = b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1));
				float z = (Quaternion.Inverse(transform.rotation) * (c - transform.position)).z;
				min = Math.Min(min, z); max = Math.Max(max, z);
			}
			return max >= nearClipPlane && min <= farClipPlane;
		}

		// One render pass: OnWillRenderObject to the enabled renderers this camera sees (in depth).
		internal static void RenderAll()
		{
			foreach (var cam in FindObjectsOfType<Camera>().OrderBy(c => c.depth).ToList())
			{
				if (!cam.IsLive) continue;
				current = cam;
				foreach (var r in FindObjectsOfType<Renderer>().ToList())
				{
					if (!r.enabled || r.destroyed || ((1 << r.gameObject.layer) & cam.cullingMask) == 0) continue;
					// Only the near and far range is tested, so objects off to the sides of the
					// view still get OnWillRenderObject; Unity culls by the whole view frustum.
					if (!cam.InDepth(r.bounds)) continue;
					foreach (var mb in r.gameObject.components.OfType<MonoBehaviour>().ToList()) if (mb.IsLive) Messages.Send(mb, "OnWillRenderObject");
				}
			}
			current = null;
		}
	}
}
