// Stand-in for the engine's Material: a shader with its properties and keywords kept by id (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<int, Color> m_colors = new Dictionary<int, Color>();

		private Dictionary<int, float> m_floats = new Dictionary<int, float>();

		private Dictionary<int, Vector4> m_vectors = new Dictionary<int, Vector4>();

		private Dictionary<int, Texture> m_textures = new Dictionary<int, Texture>();

		private List<string> m_keywords = new List<string>();

		private int m_renderQueue = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_renderQueue = source.m_renderQueue;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		public int renderQueue
		{
			get { return m_renderQueue >= 0 || shader == null ? m_renderQueue : shader.renderQueue; }
			set { m_renderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public string[] shaderKeywords
		{
			get { return m_keywords.ToArray(); }
			set { m_keywords = new List<string>(value); }
		}

		public void CopyPropertiesFromMaterial(Material source)
		{
			m_colors = new Dictionary<int, Color>(source.m_colors);
			m_floats = new Dictionary<int, float>(source.m_floats);
			m_vectors = new Dictionary<int, Vector4>(source.m_vectors);
			m_textures = new Dictionary<int, Texture>(source.m_textures);
			m_keywords = new List<string>(source.m_keywords);
		}

		// A property counts as present once it holds a value.
		public bool HasProperty(int nameID)
		{
			// Unity asks whether the shader declares the property, so a declared property that was
			// never set counts as present there but absent here.
			return m_colors.ContainsKey(nameID) || m_floats.ContainsKey(nameID) || m_vectors.ContainsKey(nameID) || m_textures.ContainsKey(nameID);
		}

		public bool HasProperty(string name)
		{
			return HasProperty(Shader.PropertyToID(name));
		}

		public void SetColor(int nameID, Color value) { m_colors[nameID] = value; }

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }

		public Color GetColor(int nameID) { Color value; return m_colors.TryGetValue(nameID, out value) ? value : default(Color); }

		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

		public void SetFloat(int nameID, float value) { m_floats[nameID] = value; }

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }

		public float GetFloat(int nameID) { float value; return m_floats.TryGetValue(nameID, out value) ? value : 0f; }

		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }

		public void SetVector(int nameID, Vector4 value) { m_vectors[nameID] = value; }

		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }

		public Vector4 GetVector(int nameID) { Vector4 value; return m_vectors.TryGetValue(nameID, out value) ? value : default(Vector4); }

		public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }

		public void SetTexture(int nameID, Texture value) { m_textures[nameID] = value; }

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }

		public Texture GetTexture(int nameID) { Texture value; return m_textures.TryGetValue(nameID, out value) ? value : null; }

		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

		// The tags come from the shader's code, and no shader is compiled here.
		public string GetTag(string tag, bool searchFallbacks)
		{
			return string.Empty;
		}

		public void EnableKeyword(string keyword)
		{
			if (!m_keywords.Contains(keyword))
			{
				m_keywords.Add(keyword);
			}
		}

		public void DisableKeyword(string keyword)
		{
			m_keywords.Remove(keyword);
		}

		// Readies a pass for immediate drawing: there is one when the material has a shader.
		public bool SetPass(int pass)
		{
			// Any pass other than 0 fails here, whatever the shader holds, while Unity checks the
			// index against the shader's own passes.
			return shader != null && pass == 0;
		}
	}
}
