// Stand-in for the engine's rendering holders: Camera, Renderer, Material, Shader, Texture, Font, GUI.
// Nothing is drawn; each type keeps the values the game sets and does the maths it asks for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		Matrix4x4 m_projection;
		bool m_customProjection;

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineLoop.s_objects.ToArray())
				{
					if (!Alive(go) || !go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns a float, Screen.width or Screen.height scaled by the viewport rect with no
		/// rounding, where Unity's pixelWidth and pixelHeight are ints.
		/// </summary>
		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }
		public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_customProjection) return m_projection;
				if (orthographic)
					return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_projection = value; m_customProjection = true; }
		}

		public void ResetProjectionMatrix() { m_customProjection = false; }

		// World to camera space (camera looks down -z); the transform's scale is ignored, as in the engine.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 flip = Matrix4x4.Scale(new Vector3(1f, 1f, -1f));
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
		}

		Vector3 ScreenToViewport(Vector3 p)
		{
			return new Vector3((p.x / Screen.width - rect.x) / rect.width, (p.y / Screen.height - rect.y) / rect.height, p.z);
		}

		// The world point on the line through the viewport point, p.z units in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Matrix4x4 view = worldToCameraMatrix;
			Matrix4x4 inv = (projectionMatrix * view).inverse;
			float nx = p.x * 2f - 1f, ny = p.y * 2f - 1f;
			Vector3 near = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
			Vector3 far = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
			float dn = -view.MultiplyPoint3x4(near).z, df = -view.MultiplyPoint3x4(far).z;
			if (Mathf.Approximately(dn, df)) return near;
			return near + (far - near) * ((p.z - dn) / (df - dn));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewport(position)); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
			float w = clip.w == 0f ? 1f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3((v.x * rect.width + rect.x) * Screen.width, (v.y * rect.height + rect.y) * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
			return new Ray(near, far - near);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_materials = new Material[0];
		bool m_instanced;

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = false; }
		}

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		// As in the engine, the first read gives this renderer its own copies of its materials.
		public Material[] materials
		{
			get
			{
				if (!m_instanced)
				{
					for (int i = 0; i < m_materials.Length; i++)
					{
						if (m_materials[i] == null) continue;
						Material copy = new Material(m_materials[i]);
						copy.name = m_materials[i].name + " (Instance)";
						m_materials[i] = copy;
					}
					m_instanced = true;
				}
				return (Material[])m_materials.Clone();
			}
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = true; }
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { materials = new Material[] { value }; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		// No shader files exist here, so any named shader is found (one object per name).
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_shaders)
			{
				Shader s;
				if (!s_shaders.TryGetValue(name, out s))
				{
					s = new Shader();
					s.name = name;
					s_shaders[name] = s;
				}
				return s;
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		public Shader shader;

		Material() { name = ""; }

		public Material(Shader shader) { this.shader = shader; name = ""; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public float GetFloat(string propertyName)
		{
			float f;
			return m_floats.TryGetValue(propertyName, out f) ? f : 0f;
		}
	}

	public abstract class Texture : Object
	{
		protected int m_width;
		protected int m_height;

		public virtual int width { get { return m_width; } }
		public virtual int height { get { return m_height; } }
	}

	public class Texture2D : Texture
	{

		Texture2D() { }

		public Texture2D(int width, int height) { m_width = width; m_height = height; }

		// Takes the size from a PNG or JPEG header (no pixels are decoded). Data that is not an
		// image leaves the engine's 8x8 error texture and returns false.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data == null || !(ReadPngSize(data, out w, out h) || ReadJpegSize(data, out w, out h)))
			{
				m_width = 8;
				m_height = 8;
				return false;
			}
			m_width = w;
			m_height = h;
			return true;
		}

		/// <summary>
		/// Does nothing here, since no pixels are kept, whereas Unity's Apply uploads the texture's
		/// changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		static int BigEndian(byte[] d, int i, int n)
		{
			int v = 0;
			for (int k = 0; k < n; k++) v = (v << 8) | d[i + k];
			return v;
		}

		static bool ReadPngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
			w = BigEndian(d, 16, 4);
			h = BigEndian(d, 20, 4);
			return w > 0 && h > 0;
		}

		static bool ReadJpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF) return false;
				byte marker = d[i + 1];
				if (marker == 0xFF) { i++; continue; }
				int len = BigEndian(d, i + 2, 2);
				// Start-of-frame markers (C0..CF except C4, C8, CC) hold the size.
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = BigEndian(d, i + 5, 2);
					w = BigEndian(d, i + 7, 2);
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}
	}

	/// <summary>
	/// An empty type here, whereas Unity's Font also carries a material and character data.
	/// </summary>
	public class Font : Object { }

	// Immediate-mode GUI: nothing is drawn and nothing is ever clicked.
	public class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
	}
}
