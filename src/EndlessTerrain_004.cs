/*
 * Streams an endless field of cube tiles around a viewer. Each frame Update stores the viewer's x
 * and z in the static viewerPosition, then UpdateVisibleChunks walks a square block of chunk
 * coordinates around it. A new coordinate gets a TerrainChunk that spawns the Cube resource, lifts
 * it by two Perlin noise layers and starts hidden; a known one is shown or hidden by its distance.
 * The dictionary keeps every chunk created, and the list holds those shown so the next pass can
 * hide them first.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessTerrain_004 : MonoBehaviour {
    string obj = "Cube";
    /// <summary>
    /// Noise settings read by getNoise as (period, amplitude, steepness): ground adds a gentle 0 to
    /// 1 rise, hill a 0 to 20 rise pushed toward its two ends.
    /// </summary>
    Vector3 ground = new Vector3(100, 1, 0);
    Vector3 hill = new Vector3(300, 20, 24);
    const float e = 2.71828182846f;
    public Transform viewer;
    public static Vector2 viewerPosition;
    float maxViewDst = 300;
    float chunkSize = 20;
    int chunksVisibleInViewDst;
    Dictionary<Vector2, TerrainChunk> terrainChunkDictionary = new Dictionary<Vector2, TerrainChunk>();
    List<TerrainChunk> terrainChunksVisibleLastUpdate = new List<TerrainChunk>();

    void Start(){
        // 300 / 20 gives 15, so each pass covers a 31 by 31 block of 961 coordinates.
        chunksVisibleInViewDst = Mathf.RoundToInt(maxViewDst / chunkSize);
    }

    void Update(){
        viewerPosition = new Vector2 (viewer.position.x, viewer.position.z);
        UpdateVisibleChunks();
    }

    void UpdateVisibleChunks (){
        // Hiding last frame's chunks first means a chunk that drops out of the scanned block stays
        // hidden without being visited.
        for (int i = 0; i < terrainChunksVisibleLastUpdate.Count; i++) {
            terrainChunksVisibleLastUpdate [i].SetVisible (false);
        }
        terrainChunksVisibleLastUpdate.Clear ();
        int currentChunkCoordX = Mathf.RoundToInt (viewerPosition.x / chunkSize);
        int currentChunkCoordY = Mathf.RoundToInt (viewerPosition.y / chunkSize);

        for (int yOffset = -chunksVisibleInViewDst; yOffset <= chunksVisibleInViewDst; yOffset++) {
            for (int xOffset = -chunksVisibleInViewDst; xOffset <= chunksVisibleInViewDst; xOffset++) {
                Vector2 viewedChunkCoord = new Vector2 (currentChunkCoordX + xOffset, currentChunkCoordY + yOffset);
                if (terrainChunkDictionary.ContainsKey (viewedChunkCoord)) {	
                    terrainChunkDictionary [viewedChunkCoord].UpdateTerrainChunk ();
                    if (terrainChunkDictionary [viewedChunkCoord].IsVisible ()) {
                        terrainChunksVisibleLastUpdate.Add (terrainChunkDictionary [viewedChunkCoord]);
                    }
                } else {
                    // A new chunk starts hidden and is tested for distance only from the next
                    // frame on.
                    terrainChunkDictionary.Add (viewedChunkCoord, new TerrainChunk (viewedChunkCoord, chunkSize, transform));
                }
            }
        }
    }
    public class TerrainChunk : EndlessTerrain_004 {
        GameObject floor;
        Vector2 position;
        Bounds bounds;

        public TerrainChunk(Vector2 coord, float size, Transform parent){
            // Chunk centre is coord times size, e.g. (2, -1) becomes (40, -20); the bounds square
            // lies in the xy plane, matching viewerPosition, whose y holds the viewer's z.
            position = coord * size;
            bounds = new Bounds (position,Vector2.one*size);

            Vector3 positionV3 = new Vector3 (position.x, 0, position.y);

            floor = Instantiate(Resources.Load(obj)) as GameObject;
            floor.transform.position = positionV3;
            floor.transform.localScale = Vector3.one * size;
            floor.transform.parent = parent;
            SetVisible (false);
            SetNoise();
        }

        public Vector3 noiseColor(){
            Vector3 current = floor.transform.position;
            float xCoord = current.x / hill.x;
            float zCoord = current.z / hill.x;
            float noise = Mathf.PerlinNoise(xCoord, zCoord);
            return new Vector3 (noise, noise, noise);
        }

        public void SetNoise(){
            Vector3 current = floor.transform.position;
            float first = getNoise (current, ground);
            float second = getNoise (current, hill);
            floor.transform.position = new Vector3 (current.x, current.y + first + second, current.z );
        }

        public float getNoise(Vector3 current, Vector3 type){
            float xCoord = current.x / type.x;
            float zCoord = current.z / type.x;
            float noise = Mathf.PerlinNoise (xCoord, zCoord);
            if (type.z != 0) {
                // Logistic curve centred on a raw 0.5; with hill's steepness 24 a raw 0.6 gives 1
                // / (1 + e^-4.8) ≈ 0.992, which times 20 is about 19.8.
                noise = 1 / (1 + Mathf.Pow (e, type.z - (2 * type.z) * noise));
            }
            noise *= type.y;
            return noise;
        }

        public void UpdateTerrainChunk(){
            // Distance to the nearest edge of the square, zero when the viewer is inside;
            // maxViewDst is this chunk's own field, 300 from its initializer.
            float viewerDstFromNearestEdge = Mathf.Sqrt (bounds.SqrDistance (viewerPosition));
            bool visible = viewerDstFromNearestEdge <= maxViewDst;
            SetVisible (visible);
        }

        public void SetVisible(bool visible){
            floor.SetActive (visible);
        }

        public bool IsVisible(){
            return floor.activeSelf;
        }
    }
}
