/*
 * At Start, stacks this object's layer textures through a shared Compositor and puts the resulting
 * material into one material slot of its own MeshRenderer. The compositor object is looked up by
 * the name "Compositor", and the prefab is instantiated only when no such object exists.
 */
using UnityEngine;

public class CompositedMesh : MonoBehaviour
{
		public Texture2D[] Layers;
		public Material MeshBaseMaterial;
        public int CompositeMaterial;

        public Color BackgroundColor = new Color( 0f, 0f, 0f, 0f );
		public GameObject Compositor;

		private void Start()
		{
			GameObject comp = GameObject.Find( "Compositor" );
			if ( comp == null )
			{
				comp = Object.Instantiate( Compositor );
				comp.transform.parent = transform.root;
                // The name must match the lookup above, so later meshes find and reuse this
                // instance instead of creating another.
                comp.transform.name = "Compositor";
            }

			Compositor compositor = comp.GetComponent<Compositor>();
			compositor.SetTextures( Layers );

			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            // CompositeMaterial must be a valid index into the renderer's materials. The whole
            // array is assigned back because changing an element of the array returned by
            // materials does not change the renderer.
            Material[] meshMaterials = new Material[meshRenderer.materials.Length];
            for ( int i = 0; i < meshMaterials.Length; i++ )
            {
                meshMaterials[i] = meshRenderer.materials[i];
            }
            meshMaterials[CompositeMaterial] = compositor.GetMaterial( MeshBaseMaterial );
            meshRenderer.materials = meshMaterials;
		}
}
