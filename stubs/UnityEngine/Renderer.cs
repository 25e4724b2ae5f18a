// Engine stand-in: plain replacements for UnityEngine's Renderer and MeshRenderer (they keep materials; nothing is drawn). No part of the game.
namespace UnityEngine
{
    public class Renderer : Component
    {
        // The game's card mesh has three material slots (text, card, photo), so a blank renderer
        // starts with three blank materials.
        private Material[] slots = { new Material(), new Material(), new Material() };

        /// <summary>Reading gives a new array and assigning takes a copy, so editing an element of either does not reach the renderer.</summary>
        public Material[] materials { get => (Material[])slots.Clone(); set => slots = (Material[])value.Clone(); }
    }

    public class MeshRenderer : Renderer { }
}
