// Stand-in for UnityEngine.Material (Unity engine): keeps the property values set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<string, Vector2> _textureOffsets = new Dictionary<string, Vector2>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<int, Color>(source._colors);
            _floats = new Dictionary<int, float>(source._floats);
            _textureOffsets = new Dictionary<string, Vector2>(source._textureOffsets);
        }

        // Colors not set read as white, the shaders' usual default.
        public Color GetColor(int nameID) => _colors.TryGetValue(nameID, out Color c) ? c : Color.white;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetColor(int nameID, Color value) => _colors[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public float GetFloat(int nameID) => _floats.TryGetValue(nameID, out float f) ? f : 0f;
        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        /// <summary>
        /// This always returns one, whatever the name, while Unity returns the scale the material
        /// holds for that texture property.
        /// </summary>
        public Vector2 GetTextureScale(string name) => Vector2.one;
        public void SetTextureOffset(string name, Vector2 value) => _textureOffsets[name] = value;
    }
}
