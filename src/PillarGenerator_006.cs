/*
 * Streams a grid of "Hex_group" prefabs in 4-unit cells around the viewer's XZ position. Update
 * stores the viewer's X and Z in the static viewerPosition and calls UpdateVisibleChunks. That
 * pass first deactivates the chunks shown last frame, then visits each cell in reach: known cells
 * recheck their distance to the viewer, and unknown cells get a new hidden TerrainChunk. Each
 * chunk is raised once at creation by a logistic-shaped Perlin height and stays in the dictionary
 * for good.
 */
using System.Collections.Generic;
using UnityEngine;
public class PillarGenerator_006 : MonoBehaviour
{
    const float e = 2.7182817f;
    public Transform viewer;
    private string obj = "Hex_group";

    private Vector3 ceiling = new Vector3(20, 100, 1000);
    private Vector3 on_off = new Vector3(20, 100, 1000);
    public static Vector2 viewerPosition;
    private float maxViewDst = 25;
    private float chunkSize = 4;
    private float ceilingHeight = 0;

    private int chunksVisibleInViewDst;
    private Dictionary<Vector2, TerrainChunk> terrainChunkDictionary = new Dictionary<Vector2, TerrainChunk>();
    private List<TerrainChunk> terrainChunksVisibleLastUpdate = new List<TerrainChunk>();

    void Start()
    {

        // The ratio 25 / 4 is 6.25, which rounds to 6, so each pass visits 13 by 13, or 169,
        // cells.
        chunksVisibleInViewDst = Mathf.RoundToInt(maxViewDst / chunkSize);

    }

    void Update()
    {

        viewerPosition = new Vector2(viewer.position.x, viewer.position.z);

        UpdateVisibleChunks();

    }

    void UpdateVisibleChunks()
    {

        for (int i = 0; i < terrainChunksVisibleLastUpdate.Count; i++)
        {
            terrainChunksVisibleLastUpdate[i].SetVisible(false);
        }
        terrainChunksVisibleLastUpdate.Clear();

        int currentChunkCoordX = Mathf.RoundToInt(viewerPosition.x / chunkSize);
        // RoundToInt rounds halves to even, so a viewer at x 10 (ratio 2.5) sits in column 2,
        // while one at x 14 (ratio 3.5) sits in column 4.
        int currentChunkCoordY = Mathf.RoundToInt(viewerPosition.y / chunkSize);

        for (int yOffset = -chunksVisibleInViewDst; yOffset <= chunksVisibleInViewDst; yOffset++)
        {
            for (int xOffset = -chunksVisibleInViewDst; xOffset <= chunksVisibleInViewDst; xOffset++)
            {
                Vector2 viewedChunkCoord = new Vector2(currentChunkCoordX + xOffset, currentChunkCoordY + yOffset);

                if (terrainChunkDictionary.ContainsKey(viewedChunkCoord))
                {
                    terrainChunkDictionary[viewedChunkCoord].UpdateTerrainChunk();
                    if (terrainChunkDictionary[viewedChunkCoord].IsVisible())
                    {
                        terrainChunksVisibleLastUpdate.Add(terrainChunkDictionary[viewedChunkCoord]);
                    }
                }
                else
                {
                    // A newly created chunk is hidden and skipped for this frame; it is tested
                    // against the viewer on the next pass.
                    terrainChunkDictionary.Add(viewedChunkCoord, new TerrainChunk(viewedChunkCoord, chunkSize, transform));
                }
            }
        }
    }

    public class TerrainChunk : PillarGenerator_006
    {

        GameObject floor;
        Vector2 position;
        Bounds bounds;
        private float size;
        // mapSettings x= noiseScale, y=heightMultiplier, z=heightCurveExponent

        public TerrainChunk(Vector2 coord, float size, Transform parent)
        {
            this.size = size;
            // Grid coordinate (3, -2) becomes position (12, -8), and the pillar is placed at world
            // (12, ceilingHeight, -8).
            position = coord * size;
            bounds = new Bounds(position, Vector2.one * size);
            Vector3 positionV3 = new Vector3(position.x, ceilingHeight, position.y);

            // The chunk uses its own inherited obj, ceilingHeight and maxViewDst copies, which
            // come from the same field initializers.
            floor = Instantiate(Resources.Load(obj)) as GameObject;
            floor.transform.position = positionV3;
            floor.transform.localScale = Vector3.one * size;
            floor.transform.parent = parent;
            SetVisible(false);
            SetNoise();
        }

        public Vector3 noiseColor()
        {

            Vector3 pos = floor.transform.position;
            float rx = pos.x / on_off.x;
            float rz = pos.z / on_off.x;
            float noise = Mathf.PerlinNoise(rx, rz);
            return new Vector3(noise, noise, noise);

        }

        public void SetNoise()
        {
            Vector3 pos = floor.transform.position;
            floor.transform.position = new Vector3(pos.x, pos.y + getNoise(pos, ceiling), pos.z);
            // This replaces the uniform scale set in the constructor and fixes the Y scale at 100
            // whatever the chunk size.
            floor.transform.localScale = new Vector3(size, 100 , size);
        }

        public float getNoise(Vector3 current, Vector3 type)
        {
            // Both coordinates are divided by type.x, so with ceiling the sample point moves one
            // unit in Perlin space every 20 world units.
            float rx = current.x / type.x;
            float rz = current.z / type.x;
            float noise = Mathf.PerlinNoise(rx, rz);
            if (type.z != 0)
                noise = 1 / (1 + Mathf.Pow(e, type.z - (2 * type.z * noise)));

            noise *= type.y;
            return noise;
        }
        public void UpdateTerrainChunk()
        {
            // Both bounds and viewerPosition keep world Z in y with z zero, so this is a flat
            // distance to the square's edge, zero inside it.
            float viewerDstFromNearestEdge = Mathf.Sqrt(bounds.SqrDistance(viewerPosition));
            bool visible = viewerDstFromNearestEdge <= maxViewDst;
            SetVisible(visible);

        }

        public void SetVisible(bool visible)
        {
            floor.SetActive(visible);
        }

        public bool IsVisible()
        {
            return floor.activeSelf;
        }
    }
}
