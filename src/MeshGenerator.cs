/*
 * Builds a flat quad mesh in the XY plane, either as one quad or as a grid of tileWidth by
 * tileHeight quads, each scaled by size times the per-axis aspect factors. It then names the mesh
 * after its settings, assigns it to the object's MeshFilter and returns it.
 */
using UnityEngine;

public class MeshGenerator : MonoBehaviour
{
  public bool centeredOnPivot = true;

  public bool tiled;
  [Header("Tiled Options")]
  public int tileWidth = 1;
  public int tileHeight = 1;

  [Header("Overall Size Options")]
  public float size = 1f;

  [Header("Aspect Size Options")]
  public float sizeWidth = 1f;
  public float sizeHeight = 1f;

  public Mesh CreateQuadMesh()
  {
    // Overwrites the tile fields, so switching back to tiled later starts from 1x1 rather than the
    // earlier counts.
    if (!tiled)
    {
      tileWidth = 1;
      tileHeight = 1;
    }

    Mesh mesh = new Mesh();

    // Each tile owns four vertices and six triangle indices, and a tile count of zero yields an
    // empty mesh.
    Vector3[] vertices = new Vector3[4 * (tileWidth * tileHeight)];
    Vector2[] uv = new Vector2[4 * (tileWidth * tileHeight)];
    int[] triangles = new int[6 * (tileWidth * tileHeight)];

    for (int x = 0; x < tileWidth; x++)
    {
      for (int y = 0; y < tileHeight; y++)
      {
        // Tiles are stored column by column: with tileHeight 3, tile (1,2) gets index 5 and
        // vertices 20 to 23.
        int index = x * tileHeight + y;

        Vector3 tiledMeshFixer = new(0f, 0f);
        if (centeredOnPivot)
        {
          // The x terms cancel, leaving -tileWidth/2 scaled; for 3 tiles at size 1 the grid shifts
          // from 0..3 to -1.5..1.5, centring it on the origin.
          float centerX = (x - .5f + .5f - x - tileWidth / 2f) * size * sizeWidth;
          float centerY = (y - .5f + .5f - y - tileHeight / 2f) * size * sizeHeight;
          tiledMeshFixer = new Vector3(centerX, centerY);
        }

        vertices[index * 4 + 0] = tiledMeshFixer + new Vector3(size * sizeWidth * (x + 0), size * sizeHeight * (y + 0));
        vertices[index * 4 + 1] = tiledMeshFixer + new Vector3(size * sizeWidth * (x + 0), size * sizeHeight * (y + 1));
        vertices[index * 4 + 2] = tiledMeshFixer + new Vector3(size * sizeWidth * (x + 1), size * sizeHeight * (y + 1));
        vertices[index * 4 + 3] = tiledMeshFixer + new Vector3(size * sizeWidth * (x + 1), size * sizeHeight * (y + 0));

        // Every tile maps the full 0..1 texture range, so the texture repeats once per tile.
        uv[index * 4 + 0] = new Vector2(0f, 0f);
        uv[index * 4 + 1] = new Vector2(0f, 1f);
        uv[index * 4 + 2] = new Vector2(1f, 1f);
        uv[index * 4 + 3] = new Vector2(1f, 0f);

        // Two triangles per quad (0,1,2 and 0,2,3) are wound clockwise as seen from negative z,
        // which Unity renders as the front face.
        triangles[index * 6 + 0] = index * 4 + 0;
        triangles[index * 6 + 1] = index * 4 + 1;
        triangles[index * 6 + 2] = index * 4 + 2;
        triangles[index * 6 + 3] = index * 4 + 0;
        triangles[index * 6 + 4] = index * 4 + 2;
        triangles[index * 6 + 5] = index * 4 + 3;
      }
    }

    mesh.vertices = vertices;
    mesh.uv = uv;
    mesh.triangles = triangles;

    var centeredPivot = centeredOnPivot ? "Centered" : "";
    var tiledSettings = tiled ? $"Tiled:{tileWidth}x{tileHeight}" : "";
    var sizeSettings = sizeWidth != 1f || sizeHeight != 1f ? $"_aspect:{sizeWidth}x{sizeHeight}" : "";

    // For example, a centred 2x3 tiled mesh at size 1 with default aspect is named
    // QuadMeshCenteredTiled:2x3_size:1.
    mesh.name = $"QuadMesh{centeredPivot}{tiledSettings}_size:{size}{sizeSettings}";

    // Requires a MeshFilter on the same object; without one, GetComponent returns null and this
    // assignment throws.
    GetComponent<MeshFilter>().mesh = mesh;
    return mesh;
  }
}
