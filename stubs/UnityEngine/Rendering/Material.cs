// Stand-in for UnityEngine.Material and Shader (Unity engine): named shader, property values kept by name (colour, floats, vectors, textures).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        // Shaders are not compiled here: any name finds a shader of that name.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // Unity returns null for a name it has no shader for, but here an unknown name makes a
            // new shader that is kept for later finds.
            Shader shader;
            if (!_shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader(name);
                _shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                int id;
                if (!_ids.TryGetValue(name, out id))
                {
                    id = _ids.Count + 1;
                    _ids.Add(name, id);
                }
                return id;
            }
        }

        internal static string IdToName(int id)
        {
            lock (_ids)
            {
                foreach (KeyValuePair<string, int> pair in _ids)
                {
                    if (pair.Value == id)
                    {
                        return pair.Key;
                    }
                }
            }
            return "";
        }
    }

    public class Material : Object
    {
        [SerializeField] private string _shaderName = "Standard";
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private Texture _mainTexture;
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        // For the prefab/asset loader, which fills the serialized fields.
        private Material()
        {
        }

        public Material(Shader shader)
        {
            _shaderName = shader != null ? shader.name : "Hidden/InternalErrorShader";
        }

        public Material(Material source)
        {
            name = source.name;
            CopyFrom(source);
        }

        public Shader shader
        {
            get { return Shader.Find(_shaderName); }
            set { _shaderName = value != null ? value.name : _shaderName; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public Texture mainTexture
        {
            get { return _mainTexture; }
            set { _mainTexture = value; }
        }

        private void CopyFrom(Material source)
        {
            _shaderName = source._shaderName;
            _color = source._color;
            _mainTexture = source._mainTexture;
            _colors = new Dictionary<string, Color>(source._colors);
            _floats = new Dictionary<string, float>(source._floats);
            _vectors = new Dictionary<string, Vector4>(source._vectors);
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        protected internal override Object CloneObject()
        {
            Material copy = (Material)base.CloneObject();
            copy.CopyFrom(this);
            return copy;
        }

        public void SetColor(string name, Color value)
        {
            if (name == "_Color")
            {
                _color = value;
            }
            else
            {
                _colors[name] = value;
            }
        }

        public void SetColor(int nameID, Color value)
        {
            SetColor(Shader.IdToName(nameID), value);
        }

        public Color GetColor(string name)
        {
            Color value;
            return name == "_Color" ? _color : _colors.TryGetValue(name, out value) ? value : Color.clear;
        }

        public Color GetColor(int nameID)
        {
            return GetColor(Shader.IdToName(nameID));
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public void SetFloat(int nameID, float value)
        {
            SetFloat(Shader.IdToName(nameID), value);
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public float GetFloat(int nameID)
        {
            return GetFloat(Shader.IdToName(nameID));
        }

        public void SetVector(string name, Vector4 value)
        {
            // Vectors are kept apart from colours here, so SetColor and GetVector on the same name
            // do not see each other's values; in Unity both reach the same four-component value.
            _vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return _vectors.TryGetValue(name, out value) ? value : new Vector4(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string name, Texture value)
        {
            if (name == "_MainTex")
            {
                _mainTexture = value;
            }
            else
            {
                _textures[name] = value;
            }
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return name == "_MainTex" ? _mainTexture : _textures.TryGetValue(name, out value) ? value : null;
        }
    }
}
