/*
 * Streams one-unit pillar chunks around a viewer and decorates some of them with coloured point
 * lights and thin cave ceilings. Update stores the viewer's x and z in the static viewerPosition,
 * and UpdateVisibleChunks hides last frame's chunks, creates missing ones hidden and shows known
 * ones within maxViewDst. Each TerrainChunk holds its own copies of every noise setting, and
 * SetNoise chains them: a slow sample blends a Slow and a High setting, and a sample with the
 * blend gives pillar height, light test, hue, spacing, extra height or ceiling height.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessTerrain_008 : MonoBehaviour {
    string obj = "Pillar";
    string light = "Light";
    /// <summary>
    /// Each setting is (period, amplitude, steepness); every Slow and High pair is blended per
    /// chunk by a sample taken with the matching Period.
    /// </summary>
    public Vector3 flowSlow = new Vector3(100, 0, 0);
    public Vector3 flowHigh = new Vector3(5, 30, 10);
    public Vector3 flowPeriod = new Vector3(400, 1, 7);
    public Vector3 extremeSlow = new Vector3(0, 0, 0);
    public Vector3 extremeHigh = new Vector3(0, 202, 0);
    /// <summary>
    /// Period 1 with steepness 1000 makes this sample almost exactly 0 or 1, so a chunk gets close
    /// to the full 202 amplitude of extremeHigh or next to none.
    /// </summary>
    public Vector3 extremePeriod = new Vector3(1, 1, 1000);
    public Vector3 lightsSlow = new Vector3(10, 1, 0);
    public Vector3 lightsHigh = new Vector3(100, 1, 0);
    public Vector3 lightsPeriod = new Vector3(500, 1, 2);
    public Vector3 lightsHueSlow = new Vector3(10, 3, 0);
    public Vector3 lightsHueHigh = new Vector3(200, 1, 0);
    public Vector3 lightsHuePeriod = new Vector3(1000, 1, 0);
    public Vector3 lightsBuildingSlow = new Vector3(0, 0, 0);
    public Vector3 lightsBuildingHigh = new Vector3(500, 100, 0);
    public Vector3 lightsBuildingPeriod = new Vector3(1000, 1, 0);
    public Vector3 lightsDensitySlow = new Vector3(0, 0, 0);
    public Vector3 lightsDensityHigh = new Vector3(500, 100, 0);
    public Vector3 lightsDensityPeriod = new Vector3(1000, 1, 0);
    const float e = 2.71828182846f;
    public Transform viewer;
    public static Vector2 viewerPosition;
    public float maxViewDst = 25;
    /// <summary>
    /// buildingThreshold, a sample between about 0 and 1, must exceed this for a chunk to get a
    /// light.
    /// </summary>
    public float ligthThreshold = 0.8f;
    float chunkSize = 1;
    float height = -10;
    int chunksVisibleInViewDst;
    Dictionary<Vector2, TerrainChunk> terrainChunkDictionary = new Dictionary<Vector2, TerrainChunk>();
    List<TerrainChunk> terrainChunksVisibleLastUpdate = new List<TerrainChunk>();
    public Camera cam;

    void Start(){
        viewer.position = new Vector3(viewer.position.x, viewer.position.y, viewer.position.z + maxViewDst - 5) ;
        // 25 / 1 gives 25, a 51 by 51 block of 2601 coordinates per frame.
        chunksVisibleInViewDst = Mathf.RoundToInt(maxViewDst / chunkSize);
        // The camera clears to a flat background colour instead of the skybox.
        cam.clearFlags=CameraClearFlags.SolidColor;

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
                    terrainChunkDictionary [viewedChunkCoord].UpdateTerrainChunk (maxViewDst);
                    if (terrainChunkDictionary [viewedChunkCoord].IsVisible ()) {
                        terrainChunksVisibleLastUpdate.Add (terrainChunkDictionary [viewedChunkCoord]);
                    }
                } else {
                    // Created hidden; the Vector3 settings are structs, so each chunk gets its own
                    // copies.
                    terrainChunkDictionary.Add (viewedChunkCoord, new TerrainChunk (viewedChunkCoord, chunkSize, height, obj, light, transform, flowSlow, flowHigh, flowPeriod, extremeSlow, extremeHigh, extremePeriod, lightsSlow, lightsHigh, lightsPeriod, ligthThreshold, lightsHueSlow, lightsHueHigh, lightsHuePeriod, lightsBuildingSlow, lightsBuildingHigh, lightsBuildingPeriod, lightsDensitySlow, lightsDensityHigh, lightsDensityPeriod));
                }
            }
        }
    }

    /// <summary>
    /// Same shaping as TerrainChunk.getNoise, callable without a chunk and without the lower clamp,
    /// so a zero amplitude returns 0.
    /// </summary>
    internal static float getRawNoise(Vector3 current, Vector3 type){
        if (type.x == 0) {
            type.x = 0.00001f;
        }
        float xCoord = current.x / type.x;
        float zCoord = current.z / type.x;
        float noise = Mathf.PerlinNoise (xCoord, zCoord);
        if (type.z != 0) {
            noise = 1 / (1 + Mathf.Pow (e, type.z - (2 * type.z) * noise));
        }
        noise *= type.y;
        return noise;
    }

    /// <summary>
    /// Owns one pillar GameObject plus any light and ceiling parented to it, so activating or
    /// deactivating the pillar shows or hides them too.
    /// </summary>
    public class TerrainChunk{
        GameObject floor;
        GameObject pointLight;
        GameObject ceiling;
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
        Vector3 lightsSlow;
        Vector3 lightsHigh;
        Vector3 lightsPeriod;
        Vector3 lightsHueSlow;
        Vector3 lightsHueHigh;
        Vector3 lightsHuePeriod;
        Vector3 lightsBuildingSlow;
        Vector3 lightsBuildingHigh;
        Vector3 lightsBuildingPeriod;
        Vector3 lightsDensitySlow;
        Vector3 lightsDensityHigh;
        Vector3 lightsDensityPeriod;
        string obj;
        string light;
        Transform parent;
        float ligthThreshold;
        public TerrainChunk(Vector2 coord, float size, float height, string obj, string light, Transform parent, Vector3 flowSlow, Vector3 flowHigh, Vector3 flowPeriod, Vector3 extremeSlow, Vector3 extremeHigh, Vector3 extremePeriod, Vector3 lightsSlow, Vector3 lightsHigh, Vector3 lightsPeriod, float ligthThreshold, Vector3 lightsHueSlow, Vector3 lightsHueHigh, Vector3 lightsHuePeriod, Vector3 lightsBuildingSlow, Vector3 lightsBuildingHigh, Vector3 lightsBuildingPeriod, Vector3 lightsDensitySlow, Vector3 lightsDensityHigh, Vector3 lightsDensityPeriod){
            this.obj = obj;
            this.flowSlow = flowSlow;
            this.flowHigh = flowHigh;
            this.flowPeriod = flowPeriod;
            this.extremeSlow = extremeSlow;
            this.extremeHigh = extremeHigh;
            this.extremePeriod = extremePeriod;
            this.lightsSlow = lightsSlow;
            this.lightsHigh = lightsHigh;
            this.lightsPeriod = lightsPeriod;
            this.lightsHueSlow = lightsHueSlow;
            this.lightsHueHigh = lightsHueHigh;
            this.lightsHuePeriod = lightsHuePeriod;
            this.lightsBuildingSlow = lightsBuildingSlow;
            this.lightsBuildingHigh = lightsBuildingHigh;
            this.lightsBuildingPeriod = lightsBuildingPeriod;
            this.lightsDensitySlow = lightsDensitySlow;
            this.lightsDensityHigh = lightsDensityHigh;
            this.lightsDensityPeriod = lightsDensityPeriod;
            this.ligthThreshold = ligthThreshold;
            this.parent = parent;
            this.height = height;
            this.size = size;
            position = coord * size;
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
            // Both heights start at the base level -10: height_ collects the pillar offsets,
            // height2_ the ceiling offset.
            float height_ = current.y;
            float height2_ = current.y;
            // As with the other layers, flowSlow.x becomes 100 times a sample and the same sample
            // blends toward flowHigh.
            flowSlow.x = flowSlow.x*getNoise(current, flowPeriod);
            Vector3 type = Vector3.Lerp(flowSlow, flowHigh, getNoise(current, flowPeriod));
            height_+=getNoise (current, type);
            extremeSlow.x = extremeSlow.x*getNoise(current, extremePeriod);
            // type1 is about (0, 202, 0) or close to zero; its zero period is raised to 0.00001
            // inside getNoise.
            Vector3 type1 = Vector3.Lerp(extremeSlow, extremeHigh, getNoise(current, extremePeriod));
            height2_+=getNoise (current, type1);
            // Placed at the flow height for now; the final move at the end adds the building
            // offset if a light is made.
            floor.transform.position = new Vector3 (current.x, height_ , current.z);
            floor.transform.localScale = new Vector3 (size, 100, size);
            lightsSlow.x = lightsSlow.x*getNoise(current, lightsPeriod);
            Vector3 type2 = Vector3.Lerp(lightsSlow, lightsHigh, getNoise(current, lightsPeriod));
            // Amplitude 1 and no steepness, so this is a plain 0 to 1 sample with a period blended
            // between 10 times a slow sample and 100.
            float buildingThreshold = getNoise (current, type2);
            lightsHueSlow.x = lightsHueSlow.x*getNoise(current, lightsHuePeriod);
            Vector3 type3 = Vector3.Lerp(lightsHueSlow, lightsHueHigh, getNoise(current, lightsHuePeriod));
            float buildingHue = getNoise (current, type3);
            lightsDensitySlow.x = lightsDensitySlow.x*getNoise(current, lightsDensityPeriod);
            Vector3 type4 = Vector3.Lerp(lightsDensitySlow, lightsDensityHigh, getNoise(current, lightsDensityPeriod));
            // Truncated to a whole spacing from an amplitude of up to 100, e.g. 4.7 becomes 4 and
            // anything below 1 becomes 0.
            int buildingDensity = (int) getNoise (current, type4);
            // A light needs the threshold passed and both x and z less than 0.5 above a multiple
            // of buildingDensity; the double modulo keeps negatives positive, e.g. with 4, x = -8
            // gives 0 and passes, x = -6 gives 2 and fails. A density of 0 makes the float modulo
            // NaN, so the test fails.
            if (buildingThreshold > ligthThreshold && (current.x%buildingDensity+buildingDensity)%buildingDensity<0.5 && (current.z%buildingDensity+buildingDensity)%buildingDensity<0.5) {
                pointLight = Instantiate(Resources.Load("Light")) as GameObject;
                pointLight.transform.parent = floor.transform;
                pointLight.GetComponent<Light>().color = Color.HSVToRGB(buildingHue, 1, 1);
                lightsBuildingSlow.x = lightsBuildingSlow.x*getNoise(current, lightsBuildingPeriod);
                Vector3 type5 = Vector3.Lerp(lightsBuildingSlow, lightsBuildingHigh, getNoise(current, lightsBuildingPeriod));
                // The building layer adds to height_, raising the pillar at the end and the
                // ceiling position below.
                height_+=getNoise (current, type5);
                // E.g. flow 12 and building 30 make height_ 32, so the light goes to -10 - 32 =
                // -42; the final move of its parent by the building offset then brings it to -12.
                pointLight.transform.position = new Vector3 (current.x, current.y-height_, current.z);
                // The pillar resource needs a child at index 0 with a Renderer; its emission takes
                // the light's hue.
                Material material = floor.transform.GetChild(0).GetComponent<Renderer>().material;
                material.SetColor("_EmissionColor", Color.HSVToRGB(buildingHue, 1, 1));
            }
            // A ceiling is added when the extreme offset reaches above the pillar offsets, which
            // may already include the building layer.
            if (height2_ > height_) {
                Vector3 ceilingPosition = new Vector3 (position.x, height, position.y);
                ceiling = Instantiate(Resources.Load("Pillar_cave")) as GameObject;
                ceiling.transform.localScale = Vector3.one * size;
                ceiling.transform.localScale = new Vector3 (size, 0.1f, size);
                ceiling.transform.position = ceilingPosition;
                ceiling.transform.parent = floor.transform;
                // Set after parenting so this world position counts; like the light, it then moves
                // with floor by the building offset.
                ceiling.transform.position = new Vector3 (current.x, height2_ + height_, current.z);
            }
            floor.transform.position = new Vector3 (current.x, height_, current.z);
        }

        public float getNoise(Vector3 current, Vector3 type){
            if (type.x == 0) {
                type.x = 0.00001f;
            }
            float xCoord = current.x / type.x;
            float zCoord = current.z / type.x;
            float noise = Mathf.PerlinNoise (xCoord, zCoord);
            if (type.z != 0) {
                noise = 1 / (1 + Mathf.Pow (e, type.z - (2 * type.z) * noise));
            }
            noise *= type.y;
            // Results are kept at least 0.000001, so a near-zero amplitude still yields a small
            // positive value.
            if (noise <= 0.000001f) {
                noise = 0.000001f;
            }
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
