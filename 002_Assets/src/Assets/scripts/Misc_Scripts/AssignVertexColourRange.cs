using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AssignVertexColourRange : MonoBehaviour
{
    public virtual void Start()
    {
        var components = GetComponentsInChildren(typeof(MeshFilter));
        var components2 = GetComponentsInChildren(typeof(SkinnedMeshRenderer));
        if (components.Length == 0 && components2.Length == 0)
        {
            Debug.LogWarning("AssignVertexColourRange couldn't find any meshes!");
            return;
        }

        bounds.center = transform.position;
        bounds.extents = new Vector3(.1f, .1f, .1f);
        if (components != null)
        {
            System.Collections.IEnumerator enumerator;
            enumerator = components.GetEnumerator();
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

        if (components2 != null)
        {
            System.Collections.IEnumerator enumerator2;
            enumerator2 = components2.GetEnumerator();
            while (enumerator2.MoveNext())
            {
                var component = (Component)enumerator2.Current;
                var skinnedMeshRenderer = component as SkinnedMeshRenderer;
                bounds.Encapsulate(skinnedMeshRenderer.bounds);
            }
        }

        if (components != null)
        {
            System.Collections.IEnumerator enumerator3;
            enumerator3 = components.GetEnumerator();
            while (enumerator3.MoveNext())
            {
                var component = (Component)enumerator3.Current;
                ApplyToSimpleMesh(component as MeshFilter, bounds);
            }
        }

        if (components2 != null)
        {
            System.Collections.IEnumerator enumerator4;
            enumerator4 = components2.GetEnumerator();
            while (enumerator4.MoveNext())
            {
                var component = (Component)enumerator4.Current;
                ApplyToSkinnedMesh(component as SkinnedMeshRenderer, bounds);
            }
        }
    }

    private void ApplyToSimpleMesh(MeshFilter meshFilter, Bounds bounds)
    {
        var mesh = meshFilter.mesh;
        bounds.center = bounds.center - transform.position;
        ApplyVertexGradient(mesh, bounds, meshFilter.transform);
    }

    private void ApplyToSkinnedMesh(SkinnedMeshRenderer skinnedMesh, Bounds bounds)
    {
        var mesh = new Mesh();
        skinnedMesh.BakeMesh(mesh);
        var vertices = mesh.vertices;
        Destroy(mesh);
        int num;
        int num2;
        Vector3[] array;
        var array2 = vertices;
        for (num = 0, num2 = array2.Length, array = array2; num < num2; num++)
        {
            ref var ptr = ref array[num];
            ptr = skinnedMesh.transform.TransformPoint(array[num]) - transform.position;
        }

        posedMeshVertices.Add(vertices);
        bounds.center = bounds.center - transform.position;
        var colours = ApplyVertexGradientToVertices(vertices, bounds);
        posedMeshColours.Add(colours);
        var mesh2 = (Mesh)Instantiate(skinnedMesh.sharedMesh);
        mesh2.colors = colours;
        skinnedMesh.sharedMesh = mesh2;
    }

    private void ApplyVertexGradient(Mesh mesh, Bounds bounds, Transform meshTransform)
    {
        var array = new Color[mesh.vertices.Length];
        var num = Vector3.Distance(bounds.center, bounds.min);
        for (var i = 0; i < mesh.vertices.Length; i++)
        {
            var vector = meshTransform.TransformPoint(mesh.vertices[i]) - transform.position;
            var num2 = 0f;
            switch (distributionType)
            {
                case VertexDistributionType.TopToBottom:
                    num2 = (bounds.max.y - vector.y) / bounds.size.y;
                    break;
                case VertexDistributionType.LeftToRight:
                    num2 = (bounds.max.x - vector.x) / bounds.size.x;
                    break;
                case VertexDistributionType.FromCenter:
                    num2 = 1 - Vector3.Distance(bounds.center, vector) / num;
                    break;
            }

            num2 += UnityEngine.Random.Range(-colourVariation, colourVariation);
            array[i] = Color.Lerp(firstColor, secondColor, transition.Evaluate(num2));
        }

        mesh.colors = array;
    }

    private Color[] ApplyVertexGradientToVertices(Vector3[] vertices, Bounds bounds)
    {
        var array = new Color[vertices.Length];
        var num = Vector3.Distance(bounds.center, bounds.min);
        for (var i = 0; i < vertices.Length; i++)
        {
            var vector = vertices[i];
            var num2 = 0f;
            switch (distributionType)
            {
                case VertexDistributionType.TopToBottom:
                    num2 = (bounds.max.y - vector.y) / bounds.size.y;
                    break;
                case VertexDistributionType.LeftToRight:
                    num2 = (bounds.max.x - vector.x) / bounds.size.x;
                    break;
                case VertexDistributionType.FromCenter:
                    num2 = 1 - Vector3.Distance(bounds.center, vector) / num;
                    break;
            }

            num2 += UnityEngine.Random.Range(-colourVariation, colourVariation);
            array[i] = Color.Lerp(firstColor, secondColor, transition.Evaluate(num2));
        }

        return array;
    }

    public virtual ArrayList GetPosedMeshVertices()
    {
        return posedMeshVertices;
    }

    public virtual ArrayList GetPosedMeshColours()
    {
        return posedMeshColours;
    }

    public virtual void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(bounds.center, bounds.size);
        var stepSize = .1f;
        var stepSize2 = .02f;
        var array = new Vector3[8];
        ref var ptr = ref array[0];
        ptr = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
        ref var ptr2 = ref array[1];
        ptr2 = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
        ref var ptr3 = ref array[2];
        ptr3 = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
        ref var ptr4 = ref array[3];
        ptr4 = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z);
        ref var ptr5 = ref array[4];
        ptr5 = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);
        ref var ptr6 = ref array[5];
        ptr6 = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z);
        ref var ptr7 = ref array[6];
        ptr7 = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z);
        ref var ptr8 = ref array[7];
        ptr8 = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z);
        int num;
        int num2;
        Vector3[] array2;
        var array3 = array;
        for (num = 0, num2 = array3.Length, array2 = array3; num < num2; num++)
        {
            Gizmos.DrawSphere(array2[num], stepSize);
        }
    }

    public virtual void Main()
    {
    }

    public float colourVariation = .05f;

    public AnimationCurve transition = AnimationCurve.Linear(0, 0, 1, 1);

    public Color firstColor = Color.white;

    public Color secondColor = Color.black;

    private ArrayList posedMeshVertices = new ArrayList();

    private ArrayList posedMeshColours = new ArrayList();

    private Bounds bounds;

    public VertexDistributionType distributionType = VertexDistributionType.TopToBottom;
}
