/*
 * Paints a two-colour vertex gradient across all meshes under this object at Start. Start first
 * grows one box over all mesh and skinned-mesh renderer bounds, then colours each mesh against
 * that shared box, so the gradient spans the whole hierarchy rather than each mesh alone. Plain
 * meshes get colours on their instance mesh. Skinned meshes are baked in their current pose,
 * coloured from the posed vertices and given a coloured copy of their shared mesh; the posed
 * vertices and colours are kept for the getters.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AssignVertexColourRange : MonoBehaviour
{
    public virtual void Start()
    {
        var meshFilters = GetComponentsInChildren(typeof(MeshFilter));
        var skinnedMeshRenderers = GetComponentsInChildren(typeof(SkinnedMeshRenderer));
        if (meshFilters.Length == 0 && skinnedMeshRenderers.Length == 0)
        {
            Debug.LogWarning("AssignVertexColourRange couldn't find any meshes!");
            return;
        }

        // The box starts 0.2 units wide around this object's position, so it always contains that
        // point even when the meshes lie elsewhere.
        bounds.center = transform.position;
        bounds.extents = new Vector3(.1f, .1f, .1f);
        if (meshFilters != null)
        {
            System.Collections.IEnumerator enumerator;
            enumerator = meshFilters.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var meshFilter = (MeshFilter)enumerator.Current;
                var meshRenderer = (MeshRenderer)meshFilter.GetComponent(typeof(MeshRenderer));
                if (meshRenderer)
                {
                    bounds.Encapsulate(meshRenderer.bounds);
                }
                else
                {
                    Debug.LogWarning("Couldn't find MeshRenderer with MeshFilter object...!");
                }
            }
        }

        if (skinnedMeshRenderers != null)
        {
            System.Collections.IEnumerator enumerator2;
            enumerator2 = skinnedMeshRenderers.GetEnumerator();
            while (enumerator2.MoveNext())
            {
                var skinnedMeshRenderer = (SkinnedMeshRenderer)enumerator2.Current;
                bounds.Encapsulate(skinnedMeshRenderer.bounds);
            }
        }

        if (meshFilters != null)
        {
            System.Collections.IEnumerator enumerator3;
            enumerator3 = meshFilters.GetEnumerator();
            while (enumerator3.MoveNext())
            {
                ApplyToSimpleMesh(enumerator3.Current as MeshFilter, bounds);
            }
        }

        if (skinnedMeshRenderers != null)
        {
            System.Collections.IEnumerator enumerator4;
            enumerator4 = skinnedMeshRenderers.GetEnumerator();
            while (enumerator4.MoveNext())
            {
                ApplyToSkinnedMesh(enumerator4.Current as SkinnedMeshRenderer, bounds);
            }
        }
    }

    private void ApplyToSimpleMesh(MeshFilter meshFilter, Bounds bounds)
    {
        // Reading meshFilter.mesh gives this filter its own mesh instance, so the colours do not
        // reach other users of the asset.
        var mesh = meshFilter.mesh;
        // Bounds is a struct passed by value, so shifting it to offsets from this object changes
        // only the local copy, and each mesh starts again from the world-space field; the offset
        // is neither rotated nor scaled.
        bounds.center = bounds.center - transform.position;
        ApplyVertexGradient(mesh, bounds, meshFilter.transform);
    }

    private void ApplyToSkinnedMesh(SkinnedMeshRenderer skinnedMesh, Bounds bounds)
    {
        var mesh = new Mesh();
        // BakeMesh captures the current animated pose in the renderer's local space; the vertices
        // are then moved to world space and made relative to this object to match the shifted box.
        skinnedMesh.BakeMesh(mesh);
        var vertices = mesh.vertices;
        Destroy(mesh);
        for (var i = 0; i < vertices.Length; i++)
        {
            vertices[i] = skinnedMesh.transform.TransformPoint(vertices[i]) - transform.position;
        }

        posedMeshVertices.Add(vertices);
        bounds.center = bounds.center - transform.position;
        var colours = ApplyVertexGradientToVertices(vertices, bounds);
        posedMeshColours.Add(colours);
        // Colours go on a copy of the shared mesh, so other renderers that share the asset are
        // unchanged.
        var colouredMesh = (Mesh)Instantiate(skinnedMesh.sharedMesh);
        colouredMesh.colors = colours;
        skinnedMesh.sharedMesh = colouredMesh;
    }

    /// <summary>
    /// TopToBottom gives 0 at the top and 1 at the bottom, e.g. max.y 2, size.y 2 and a vertex at y
    /// 0.5 give 0.75. LeftToRight runs from max x to min x in the same way, and FromCenter gives 1
    /// at the centre and 0 at a corner. Jitter is added, the transition curve reshapes the value,
    /// and Color.Lerp clamps the blend.
    /// </summary>
    private void ApplyVertexGradient(Mesh mesh, Bounds bounds, Transform meshTransform)
    {
        var colours = new Color[mesh.vertices.Length];
        var cornerDistance = Vector3.Distance(bounds.center, bounds.min);
        for (var i = 0; i < mesh.vertices.Length; i++)
        {
            var vertex = meshTransform.TransformPoint(mesh.vertices[i]) - transform.position;
            var gradientPosition = 0f;
            switch (distributionType)
            {
                case VertexDistributionType.TopToBottom:
                    gradientPosition = (bounds.max.y - vertex.y) / bounds.size.y;
                    break;
                case VertexDistributionType.LeftToRight:
                    gradientPosition = (bounds.max.x - vertex.x) / bounds.size.x;
                    break;
                case VertexDistributionType.FromCenter:
                    gradientPosition = 1 - Vector3.Distance(bounds.center, vertex) / cornerDistance;
                    break;
            }

            gradientPosition += UnityEngine.Random.Range(-colourVariation, colourVariation);
            colours[i] = Color.Lerp(firstColor, secondColor, transition.Evaluate(gradientPosition));
        }

        mesh.colors = colours;
    }

    /// <summary>
    /// Uses the same mapping on vertices that are already offset, and returns the colours instead
    /// of assigning them.
    /// </summary>
    private Color[] ApplyVertexGradientToVertices(Vector3[] vertices, Bounds bounds)
    {
        var colours = new Color[vertices.Length];
        var cornerDistance = Vector3.Distance(bounds.center, bounds.min);
        for (var i = 0; i < vertices.Length; i++)
        {
            var vertex = vertices[i];
            var gradientPosition = 0f;
            switch (distributionType)
            {
                case VertexDistributionType.TopToBottom:
                    gradientPosition = (bounds.max.y - vertex.y) / bounds.size.y;
                    break;
                case VertexDistributionType.LeftToRight:
                    gradientPosition = (bounds.max.x - vertex.x) / bounds.size.x;
                    break;
                case VertexDistributionType.FromCenter:
                    gradientPosition = 1 - Vector3.Distance(bounds.center, vertex) / cornerDistance;
                    break;
            }

            gradientPosition += UnityEngine.Random.Range(-colourVariation, colourVariation);
            colours[i] = Color.Lerp(firstColor, secondColor, transition.Evaluate(gradientPosition));
        }

        return colours;
    }

    /// <summary>
    /// One entry is added per skinned renderer in Start's order, so the vertex and colour arrays at
    /// the same index belong together.
    /// </summary>
    public virtual ArrayList GetPosedMeshVertices()
    {
        return posedMeshVertices;
    }

    public virtual ArrayList GetPosedMeshColours()
    {
        return posedMeshColours;
    }

    /// <summary>
    /// Draws the world-space box with a 0.1-radius sphere at each corner; before Start, the box is
    /// the default empty one at the origin.
    /// </summary>
    public virtual void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(bounds.center, bounds.size);
        var stepSize = .1f;
        var corners = new Vector3[8];
        corners[0] = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
        corners[1] = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
        corners[2] = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
        corners[3] = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z);
        corners[4] = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);
        corners[5] = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z);
        corners[6] = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z);
        corners[7] = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z);
        for (var i = 0; i < corners.Length; i++)
        {
            Gizmos.DrawSphere(corners[i], stepSize);
        }
    }

    public virtual void Main()
    {
    }

    /// <summary>
    /// Range of random jitter added to each gradient position; 0.05 shifts it by up to 5% of the 0
    /// to 1 range.
    /// </summary>
    public float colourVariation = .05f;

    /// <summary>
    /// Maps gradient position to blend amount; the default straight line leaves the value
    /// unchanged.
    /// </summary>
    public AnimationCurve transition = AnimationCurve.Linear(0, 0, 1, 1);

    public Color firstColor = Color.white;

    public Color secondColor = Color.black;

    private ArrayList posedMeshVertices = new ArrayList();

    private ArrayList posedMeshColours = new ArrayList();

    private Bounds bounds;

    public VertexDistributionType distributionType = VertexDistributionType.TopToBottom;
}
