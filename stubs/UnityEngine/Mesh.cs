// Stand-in for Unity 4's mesh rendering classes (Mesh, MeshFilter, Renderer, MeshRenderer, Material). There is no
// renderer here: a Mesh keeps copies of the arrays it is given, as Unity copies them on assignment, so a host or test
// can read what would have been drawn.
namespace UnityEngine
{
	public class Material : Object
	{
		public int renderQueue = 2000;

		// Only Resources makes one here: the game loads its material as an asset.
		internal Material(string name)
		{
			this.name = name;
		}
	}

	public class Mesh : Object
	{
		Vector3[] mesh_vertices = new Vector3[0];
		Vector2[] mesh_uv = new Vector2[0];
		Color[] mesh_colors = new Color[0];
		int[] mesh_triangles = new int[0];

		public Vector3[] vertices { get { return (Vector3[])mesh_vertices.Clone(); } set { mesh_vertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])mesh_uv.Clone(); } set { mesh_uv = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])mesh_colors.Clone(); } set { mesh_colors = (Color[])value.Clone(); } }
		/// <summary>
		/// Indices are not checked against the vertex count, as Unity does on assignment.
		/// </summary>
		public int[] triangles { get { return (int[])mesh_triangles.Clone(); } set { mesh_triangles = (int[])value.Clone(); } }
	}

	public class MeshFilter : Component
	{
		Mesh filter_mesh;

		public Mesh mesh
		{
			get
			{
				if (filter_mesh == null) filter_mesh = new Mesh();
				return filter_mesh;
			}
			set { filter_mesh = value; }
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class MeshRenderer : Renderer
	{
	}
}
