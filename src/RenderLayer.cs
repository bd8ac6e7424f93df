using UnityEngine;

/// <summary>
/// Renderer components attached to the objects. Must be a generic array version or a quad version.
/// </summary>
public class RenderLayer : MonoBehaviour
{
    public Material material;
    protected MeshFilter meshFilter;
    protected MeshRenderer meshRenderer;
    public Mesh mesh;

    public void InitRenderLayer(int queue)
    {
        //Add Components
        this.gameObject.AddComponent("MeshFilter");
        this.gameObject.AddComponent("MeshRenderer");
        this.meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
        this.meshRenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));

        //Assign Materials
        meshRenderer.renderer.material = material;
        meshRenderer.renderer.material.renderQueue = queue;

        mesh = meshFilter.mesh;

    }

    public void InitializeArryas( Vector3[] verts, Vector2[] uvs, Color[] clrs, int[] tris ) {
        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.colors = clrs;
        mesh.triangles = tris;
    }


	void Start () {
	}
	
    void LateUpdate()
    {
    }

}
