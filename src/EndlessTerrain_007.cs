/*
 * Streams a grid of one-unit pillar chunks around a viewer, each raised by noise whose own
 * settings vary across the world. Update stores the viewer's x and z in the static viewerPosition,
 * and UpdateVisibleChunks hides last frame's chunks, creates missing ones hidden and shows known
 * ones within maxViewDst. Each TerrainChunk gets every noise setting as a constructor argument,
 * spawns the Pillar_w_cave resource at y = -320 and in SetNoise blends flowSlow toward flowHigh by
 * a slow sample before taking the height sample.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessTerrain_007 : MonoBehaviour {
    string obj = "Pillar_w_cave";
    /// <summary>
    /// (period, amplitude, steepness) triples; flowPeriod's sample blends flowSlow into flowHigh
    /// per chunk.
    /// </summary>
    public Vector3 flowSlow = new Vector3(100, 0, 0);
    public Vector3 flowHigh = new Vector3(5, 30, 10);
    public Vector3 flowPeriod = new Vector3(400, 1, 7);
    public Vector3 extremeSlow = new Vector3(0, 0, 0);
    public Vector3 extremeHigh = new Vector3(0, 202, 0);
    public Vector3 extremePeriod = new Vector3(100, 202, 1000);
    const float e = 2.71828182846f;
    public Transform viewer;
    public static Vector2 viewerPosition;
    public float maxViewDst = 25;
    float chunkSize = 1;
    float height = -320;
    int chunksVisibleInViewDst;
    Dictionary<Vector2, TerrainChunk> terrainChunkDictionary = new Dictionary<Vector2, TerrainChunk>();
    List<TerrainChunk> terrainChunksVisibleLastUpdate = new List<TerrainChunk>();

    void Start(){
        // Moves the viewer forward by maxViewDst - 5, 20 units with the default, before the first
        // pass.
        viewer.position = new Vector3(viewer.position.x, viewer.position.y, viewer.position.z + maxViewDst - 5) ;
        // 25 / 1 gives 25, a 51 by 51 block of 2601 coordinates per frame.
        chunksVisibleInViewDst = Mathf.RoundToInt(maxViewDst / chunkSize);
    }

    void Update(){
        viewerPosition = new Vector2 (viewer.position.x, viewer.position.z);
        UpdateVisibleChunks();
    }

    void UpdateVisibleChunks (){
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
                    // maxViewDst is passed in because the chunk is a separate class without the
                    // owner's fields.
                    terrainChunkDictionary [viewedChunkCoord].UpdateTerrainChunk (maxViewDst);
                    if (terrainChunkDictionary [viewedChunkCoord].IsVisible ()) {
                        terrainChunksVisibleLastUpdate.Add (terrainChunkDictionary [viewedChunkCoord]);
                    }
                } else {
                    // Vector3 is a struct, so each chunk gets its own copies of the settings and
                    // may change them freely.
                    terrainChunkDictionary.Add (viewedChunkCoord, new TerrainChunk (viewedChunkCoord, chunkSize, height, obj, transform, flowSlow, flowHigh, flowPeriod, extremeSlow, extremeHigh, extremePeriod));
                }
            }
        }
    }
    public class TerrainChunk{
        GameObject floor;
        Vector2 position;
        Bounds bounds;
        float size; 
        float height;
        Vector3 flowSlow;
        Vector3 flowHigh;
        Vector3 flowPeriod;
        Vector3 extremeSlow;
        Vector3 extremeHigh;
        Vector3 extremePeriod;
        string obj;

        public TerrainChunk(Vector2 coord, float size, float height, string obj, Transform parent, Vector3 flowSlow, Vector3 flowHigh, Vector3 flowPeriod, Vector3 extremeSlow, Vector3 extremeHigh, Vector3 extremePeriod){
            this.obj = obj;
            this.flowSlow = flowSlow;
            this.flowHigh = flowHigh;
            this.flowPeriod = flowPeriod;
            this.extremeSlow = extremeSlow;
            this.extremeHigh = extremeHigh;
            this.extremePeriod = extremePeriod;
            
            this.height = height;
            this.size = size;
            position = coord * size;
            // Bounds square in the xy plane, matching viewerPosition, whose y holds the viewer's
            // z.
            bounds = new Bounds (position,Vector2.one*size);

            Vector3 positionV3 = new Vector3 (position.x, height, position.y);

            floor = Instantiate(Resources.Load(obj)) as GameObject;
            floor.transform.position = positionV3;
            floor.transform.localScale = Vector3.one * size;
            floor.transform.parent = parent;
            SetVisible (false);
            SetNoise();
        }

        public void SetNoise(){
            Vector3 current = floor.transform.position;
            // flowSlow.x becomes 100 times a sample between 0 and 1, and the same sample blends
            // toward flowHigh; e.g. 0.5 gives flowSlow.x = 50 and type1 = (27.5, 15, 5), a layer
            // of period 27.5, amplitude 15, steepness 5.
            flowSlow.x = flowSlow.x*getNoise(current, flowPeriod);
            Vector3 type1 = Vector3.Lerp(flowSlow, flowHigh, getNoise(current, flowPeriod));
            float first = getNoise (current, type1);
            extremeSlow.x = extremeSlow.x*getNoise(current, extremePeriod);
            Vector3 type2 = Vector3.Lerp(extremeSlow, extremeHigh, getNoise(current, extremePeriod));
            float second = getNoise (current, type2);
            
            

            // The centre moves to -320 plus first, e.g. -308 when first is 12.
            float height_ = current.y + first;
                
            floor.transform.position = new Vector3 (current.x, height_, current.z);
            // Replaces the constructor's uniform scale with a 100-unit height.
            floor.transform.localScale = new Vector3 (size, 100, size);
        }

        public float getNoise(Vector3 current, Vector3 type){
            // A zero period, as extremeSlow has, becomes 0.00001 so the division stays finite;
            // type is a copy, so the caller's vector is unchanged.
            if (type.x == 0) {
                type.x = 0.00001f;
            }
            float xCoord = current.x / type.x;
            float zCoord = current.z / type.x;
            float noise = Mathf.PerlinNoise (xCoord, zCoord);
            if (type.z != 0) {
                // Logistic curve centred on a raw 0.5, which stays 0.5; larger steepness pushes
                // results toward 0 and 1.
                noise = 1 / (1 + Mathf.Pow (e, type.z - (2 * type.z) * noise));
            }
            noise *= type.y;
            return noise;
        }

        public void UpdateTerrainChunk(float maxViewDst){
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
