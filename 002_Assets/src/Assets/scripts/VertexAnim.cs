/*
 * At start, keeps this object's own mesh instance and a copy of its vertex array; Update is empty.
 */
using UnityEngine;

public class VertexAnim : MonoBehaviour
{
    Mesh mesh;
    Vector3[] vertices;
    float gameTime;

    void Start()
    {
        var meshFilter = GetComponent<MeshFilter>();
        mesh = meshFilter.mesh;
        vertices = mesh.vertices;
    }

    void Update()
    {
    }
}
