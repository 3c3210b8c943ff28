/*
 * Turns a 2D outline into a 3D collision shape: the PolygonCollider2D points are triangulated and
 * extruded along z into a closed prism. The prism then becomes a MeshCollider, either on this
 * object, with its sprite moved onto a child, or on a new separate kinematic object on layer 10.
 * When done, the Extruder component destroys itself.
 */
using System;
using UnityEngine;
using System.Linq;

public class Extruder : MonoBehaviour
{
    public float frontDistance = -5f;
    public float backDistance = 5f;

    public bool isSpriteShape = true;

    public void Extrude()
    {
        // Получаем полигон объекта
        PolygonCollider2D poly = gameObject.GetComponent<PolygonCollider2D>();
        // Without a collider there are no outline points, so one is added to supply them.
        if (!poly) poly = gameObject.AddComponent<PolygonCollider2D>();

        // Создаем меш
        Mesh mesh = CreateMesh(poly.points, frontDistance, backDistance);

        // Создаем дочерний объект для отрисовки
        if (!isSpriteShape)
        {
            // The child copies the sprite settings at identity local transform so the sprite keeps
            // drawing in place after this object's SpriteRenderer is destroyed below.
            GameObject visualGO = new GameObject();
            visualGO.name = gameObject.name + "_sprite";
            visualGO.transform.parent = gameObject.transform;
            visualGO.transform.localPosition = Vector3.zero;
            visualGO.transform.localRotation = Quaternion.identity;
            visualGO.transform.localScale = Vector3.one;
            SpriteRenderer goSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            SpriteRenderer visualSpriteRenderer = visualGO.AddComponent<SpriteRenderer>();
            visualSpriteRenderer.sprite = goSpriteRenderer.sprite;
            visualSpriteRenderer.color = goSpriteRenderer.color;
            visualSpriteRenderer.flipX = goSpriteRenderer.flipX;
            visualSpriteRenderer.flipY = goSpriteRenderer.flipY;
            visualSpriteRenderer.sharedMaterial = goSpriteRenderer.sharedMaterial;
            visualSpriteRenderer.drawMode = goSpriteRenderer.drawMode;
            visualSpriteRenderer.sortingLayerID = goSpriteRenderer.sortingLayerID;
            visualSpriteRenderer.sortingOrder = goSpriteRenderer.sortingOrder;
            visualSpriteRenderer.maskInteraction = goSpriteRenderer.maskInteraction;
            visualSpriteRenderer.spriteSortPoint = goSpriteRenderer.spriteSortPoint;
            DestroyImmediate(goSpriteRenderer);

            // Кидаем на объект меш
            MeshFilter visualMesh = gameObject.AddComponent<MeshFilter>();
            // This filter only carries the mesh so the MeshCollider added next takes it as its
            // shape; the filter is destroyed right after.
            visualMesh.sharedMesh = mesh;

            // Здаляем полигон с родительского объекта
            DestroyImmediate(poly);

            // Кидаем на объект меш коллайдер
            gameObject.AddComponent<MeshCollider>();
            DestroyImmediate(gameObject.GetComponent<MeshFilter>());
        }
        else
        {
            GameObject visualGo = new GameObject();
            visualGo.name = gameObject.name + "_mesh";
            // Only the world position is copied and the object is not parented, so this object's
            // rotation and scale do not carry over.
            visualGo.transform.position = transform.position;

            MeshFilter visualMesh = visualGo.AddComponent<MeshFilter>();
            visualMesh.sharedMesh = mesh;

            visualGo.AddComponent<MeshCollider>();
            DestroyImmediate(visualGo.GetComponent<MeshFilter>());

            Rigidbody visualRb = visualGo.AddComponent<Rigidbody>();
            // Kinematic, so physics does not move this collider.
            visualRb.isKinematic = true;
            visualGo.layer = 10;
        }

        // Удаляем компонент
        DestroyImmediate(this);
    }

    /// <summary>
    /// Each outline point i appears twice: vertex i on the front plane and vertex i + n on the back
    /// plane, where n is the point count. For example, a 4-point square triangulated into 6 indices
    /// gives 8 vertices and 6 + 6 + 24 = 36 triangle indices.
    /// </summary>
    private static Mesh CreateMesh(Vector2[] poly, float frontDistance = -10f, float backDistance = 10f)
    {
        // Страховка 
        frontDistance = Mathf.Min(frontDistance, 0f);
        // Clamping keeps the front at or below z 0 and the back at or above it; for example, a
        // frontDistance of 3 becomes 0, so the slab always contains z 0.
        backDistance = Mathf.Max(backDistance, 0f);

        // Просчитываем триугольники
        Triangulator tr = new Triangulator(poly);
        int[] indices = tr.Triangulate();
        Mesh msh = new Mesh();

        // Вертексы
        Vector3[] vertices = new Vector3[poly.Length * 2];
        for (int i = 0; i < poly.Length; i++)
        {
            vertices[i].x = poly[i].x;
            vertices[i].y = poly[i].y;
            vertices[i].z = frontDistance;

            vertices[i + poly.Length].x = poly[i].x;
            vertices[i + poly.Length].y = poly[i].y;
            vertices[i + poly.Length].z = backDistance;
        }

        // Триугольники
        int[] triangles = new int[indices.Length * 2 + poly.Length * 6];

        // Front
        int currentTris = 0;
        for (int i = 0; i < indices.Length; i += 3)
        {
            triangles[i] = indices[i];
            triangles[i + 1] = indices[i + 1];
            triangles[i + 2] = indices[i + 2];
        }
        currentTris += indices.Length;

        // Back
        for (int i = 0; i < indices.Length; i += 3)
        {
            // The back faces reuse the front triangles shifted by n, with their vertex order
            // flipped so they face the other way.
            triangles[currentTris + i] = indices[i + 2] + poly.Length;
            triangles[currentTris + i + 1] = indices[i + 1] + poly.Length;
            triangles[currentTris + i + 2] = indices[i] + poly.Length;
        }
        currentTris += indices.Length;

        // Sides
        for (int i = 0; i < poly.Length; i++)
        {
            // Each edge from i to next, wrapping from the last point to the first, becomes a quad
            // of two triangles joining the front and back copies.
            int next = (i + 1) % poly.Length;

            triangles[currentTris] = i;
            triangles[currentTris + 1] = next;
            triangles[currentTris + 2] = i + poly.Length;

            triangles[currentTris + 3] = next;
            triangles[currentTris + 4] = next + poly.Length;
            triangles[currentTris + 5] = i + poly.Length;

            currentTris += 6;
        }

        msh.vertices = vertices;
        msh.triangles = triangles;
        // The array length is a multiple of three, so reversing the whole flat index array
        // reverses each triple and inverts the winding of every face at once.
        msh.triangles = msh.triangles.Reverse().ToArray();
        msh.RecalculateNormals();
        msh.RecalculateBounds();

        return msh;
    }
}
