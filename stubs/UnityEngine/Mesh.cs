// Stand-in for UnityEngine (Unity's engine): meshes, mesh filters and renderers, materials, shaders, textures.
using System;
using System.Collections.Generic;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		List<int[]> subs = new List<int[]> { new int[0] };
		internal MeshFilter owner;

		// array getters and setters copy, as in Unity
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		/// <summary>
		/// The setter discards the array and there is no getter, unlike Unity, which stores
		/// tangents on the mesh and returns them.
		/// </summary>
		public Vector4[] tangents { set { } }
		public Bounds bounds { get; set; }

		// all submeshes one after the other
		public int[] triangles
		{
			get { return subs.SelectMany(s => s).ToArray(); }
			set
			{
				// No index is checked against the vertex count, unlike Unity, which rejects
				// triangles that reference missing vertices and reports an error; here such an
				// index only fails later, when RecalculateNormals or Triangles reads it.
				subs = new List<int[]> { (int[])value.Clone() };
				RecalculateBounds();
			}
		}
		public int subMeshCount
		{
			get { return subs.Count; }
			set
			{
				while (subs.Count < value) subs.Add(new int[0]);
				if (subs.Count > value) subs.RemoveRange(value, subs.Count - value);
			}
		}
		public void SetTriangles(int[] tris, int submesh)
		{
			subs[submesh] = (int[])tris.Clone();
			RecalculateBounds();
		}
		public int[] GetTriangles(int submesh) { return (int[])subs[submesh].Clone(); }

		public void Clear()
		{
			verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0];
			subs = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		// each vertex gets the normalized sum of the face normals of its triangles (weighted by area)
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			foreach (int[] s in subs)
				for (int i = 0; i + 2 < s.Length; i += 3)
				{
					Vector3 f = Vector3.Cross(verts[s[i + 1]] - verts[s[i]], verts[s[i + 2]] - verts[s[i]]);
					n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			Vector3 lo = verts[0], hi = verts[0];
			foreach (Vector3 v in verts) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
			bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		internal override Object Copy()
		{
			Mesh m = (Mesh)MemberwiseClone();
			m.subs = new List<int[]>(subs);
			m.owner = null;
			return m;
		}

		// the triangles of the mesh, numbered as in the concatenated triangles array
		internal IEnumerable<(int index, Vector3 a, Vector3 b, Vector3 c)> Triangles()
		{
			int k = 0;
			foreach (int[] s in subs)
				for (int i = 0; i + 2 < s.Length; i += 3)
					yield return (k++, verts[s[i]], verts[s[i + 1]], verts[s[i + 2]]);
		}

		// a UV sphere of radius 0.5 for CreatePrimitive
		internal static Mesh Sphere()
		{
			const int lon = 24, lat = 16;
			List<Vector3> v = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<int> t = new List<int>();
			for (int j = 0; j <= lat; j++)
				for (int i = 0; i <= lon; i++)
				{
					float th = Mathf.PI * j / lat, ph = 2 * Mathf.PI * i / lon;
					v.Add(new Vector3(Mathf.Sin(th) * Mathf.Cos(ph), Mathf.Cos(th), Mathf.Sin(th) * Mathf.Sin(ph)) * 0.5f);
					uv.Add(new Vector2((float)i / lon, 1 - (float)j / lat));
				}
			for (int j = 0; j < lat; j++)
				for (int i = 0; i < lon; i++)
				{
					int a = j * (lon + 1) + i, b = a + lon + 1;
					t.AddRange(new[] { a, a + 1, b, a + 1, b + 1, b });
				}
			Mesh m = new Mesh { name = "Sphere", verts = v.ToArray(), uvs = uv.ToArray() };
			m.triangles = t.ToArray();
			m.norms = m.verts.Select(p => p.normalized).ToArray();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		public Mesh sharedMesh { get { return shared; } set { shared = value; } }

		// the filter's own copy, made on first access (an empty mesh when there is none)
		public Mesh mesh
		{
			get
			{
				if (!shared) shared = new Mesh { owner = this };
				else if (shared.owner != this)
				{
					Mesh m = (Mesh)shared.Copy();
					m.name = shared.name + " Instance";
					m.owner = this;
					shared = m;
				}
				return shared;
			}
			set
			{
				shared = value;
				if (value) value.owner = this;
			}
		}
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		public bool enabled = true;
		public bool receiveShadows = true;
		public bool motionVectors = true;
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		public UnityEngine.Rendering.ReflectionProbeUsage reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.BlendProbes;
		public UnityEngine.Rendering.LightProbeUsage lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new[] { value }; else { mats = (Material[])mats.Clone(); mats[0] = value; } }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); }
		}

		// the renderer's own copies, made on first access
		public Material[] materials
		{
			get
			{
				Material[] m = (Material[])mats.Clone();
				for (int i = 0; i < m.Length; i++)
					if (m[i] && m[i].owner != this)
					{
						Material c = (Material)m[i].Copy();
						c.name = m[i].name + " (Instance)";
						c.owner = this;
						m[i] = c;
					}
				mats = m;
				return (Material[])m.Clone();
			}
			set { sharedMaterials = value; }
		}
		public Material material
		{
			get { return mats.Length > 0 ? materials[0] : null; }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		/// <summary>
		/// Any name yields a shader, cached per name, whereas Unity's Shader.Find returns null for
		/// a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		internal Renderer owner;
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureScale = Vector2.one;

		public Material(Shader shader) { this.shader = shader; }

		public void SetFloat(string prop, float value) { floats[prop] = value; }
		public float GetFloat(string prop) { return floats.TryGetValue(prop, out float v) ? v : 0; }
		// a property is known once it has been set (the stand-in has no shader sources)
		public bool HasProperty(string prop) { return floats.ContainsKey(prop); }

		internal override Object Copy()
		{
			Material m = (Material)MemberwiseClone();
			m.floats = new Dictionary<string, float>(floats);
			m.owner = null;
			return m;
		}
	}

	public class Texture : Object
	{
		public TextureWrapMode wrapMode;
		public FilterMode filterMode = FilterMode.Bilinear;
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		Color[] px;

		public Texture2D(int width, int height)
		{
			w = width; h = height;
			px = new Color[w * h];
			for (int i = 0; i < px.Length; i++) px[i] = Color.white;
		}
		/// <summary>
		/// Format and mipmap flag are ignored, unlike Unity, where they set the texture's pixel
		/// format and mip chain.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// decodes PNG/JPG into the texture, which takes the image size
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try
			{
				img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			w = img.Width; h = img.Height;
			px = new Color[w * h];
			// the image's first row is its top; Unity's pixel rows start at the bottom
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int o = ((h - 1 - y) * w + x) * 4;
					px[y * w + x] = new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]);
				}
			return true;
		}

		public Color GetPixel(int x, int y)
		{
			// Coordinates outside the image are always clamped to the edge, while Unity clamps or
			// repeats them according to wrapMode.
			x = Math.Clamp(x, 0, w - 1); y = Math.Clamp(y, 0, h - 1);
			return px[y * w + x];
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < w && y < h) px[y * w + x] = c;
		}
		// uploads to the GPU in Unity; nothing to do here
		public void Apply() { }
	}

	public enum TextureFormat { ARGB32, PVRTC_RGB4 }
	public enum TextureWrapMode { Clamp }
	public enum FilterMode { Bilinear, Trilinear }
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On }
	public enum ReflectionProbeUsage { Off, BlendProbes }
	public enum LightProbeUsage { Off, BlendProbes }
}
