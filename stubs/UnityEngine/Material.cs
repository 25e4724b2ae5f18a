// Engine stand-in: plain replacements for UnityEngine's Material and Shader. No part of the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        // A blank shader asset, as a loaded scene's empty field gets.
        internal Shader() { name = ""; }
    }

    /// <summary>A material keeps its shader and its named properties; nothing is drawn with it.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader { get; set; }

        // A blank material asset, as a loaded scene's empty field gets.
        internal Material() { name = ""; }

        public Material(Shader shader) : this() { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            textures = new Dictionary<string, Texture>(source.textures);
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public Color color { get => colors.TryGetValue("_Color", out Color c) ? c : Color.white; set => colors["_Color"] = value; }

        public void SetTexture(string name, Texture value) => textures[name] = value;

        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;

        public void SetFloat(string name, float value) => floats[name] = value;
    }
}
