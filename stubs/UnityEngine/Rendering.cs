// Stand-in for the Unity engine: rendering-only types (renderers, materials, meshes, textures, text, particles, cloth) that hold data and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public int width { get; private set; }
		public int height { get; private set; }
	}

	public class Material : Object
	{
		public Material() { }
		/// <summary>A placeholder material of that name (in Unity the string is shader source).</summary>
		public Material(string name) { this.name = name; }
		/// <summary>A copy of another material (name, color, texture).</summary>
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public Texture mainTexture { get; set; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class TextAsset : Object
	{
		public TextAsset() { text = ""; }
		/// <summary>A text asset holding that text (what the editor imports from a file).</summary>
		public TextAsset(string text) { this.text = text ?? ""; }
		public string text { get; private set; }
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		List<Material> m_Owned = new List<Material>();   // instances this renderer made

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>This renderer's own copy of the first material ("X (Instance)"), made on first get and kept; set assigns the first material.</summary>
		public Material material
		{
			get { return m_Materials.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; }
		}

		/// <summary>This renderer's own copies of all its materials.</summary>
		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int i)
		{
			Material m = m_Materials[i];
			if (m == null || m_Owned.Contains(m)) return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			m_Owned.Add(copy);
			return m_Materials[i] = copy;
		}

		internal override void OnCloned(Component source)
		{
			m_Materials = (Material[])((Renderer)source).m_Materials.Clone();
			m_Owned = new List<Material>();
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	public class InteractiveCloth : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class ParticleSystem : Component
	{
		const float ParticleLifetime = 1f;
		bool m_Playing, m_Particles;
		float m_Clock;   // time since Play (while playing) or since Stop (while particles fade)

		public bool loop { get; set; } = true;
		/// <summary>Seconds one non-looping play lasts.</summary>
		public float duration { get; set; } = 1f;
		/// <summary>Plays when the object is activated.</summary>
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get { return m_Playing; } }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (!p.m_Playing) { p.m_Playing = true; p.m_Particles = true; p.m_Clock = 0f; }
		}

		/// <summary>Stops emitting; the particles already out die within about a second.</summary>
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.m_Playing) { p.m_Playing = false; p.m_Clock = 0f; }
		}

		/// <summary>Removes the particles already out.</summary>
		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (!p.m_Playing) p.m_Particles = false;
		}

		/// <summary>Playing, or stopped less than a particle lifetime ago.</summary>
		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.m_Playing || p.m_Particles) return true;
			return false;
		}

		void Advance(float dt)
		{
			if (!m_Playing && !m_Particles) return;
			m_Clock += dt;
			if (m_Playing && !loop && m_Clock >= duration) { m_Playing = false; m_Particles = false; }
			else if (!m_Playing && m_Clock >= ParticleLifetime) m_Particles = false;
		}

		internal override void OnActivated()
		{
			if (playOnAwake) Play(false);
		}

		internal override void OnCloned(Component source)
		{
			m_Playing = false; m_Particles = false; m_Clock = 0f;
		}

		internal static void StepAll(float dt)
		{
			foreach (ParticleSystem p in new List<ParticleSystem>(Engine.ActiveComponents<ParticleSystem>()))
				p.Advance(dt);
		}
	}
}
