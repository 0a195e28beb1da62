/*
 * Runs each terrain or pillar script in a scene built around a viewer, then checks the tiles it
 * makes as direct children of the spawner: their count, the heights its noise layers allow, which
 * tiles are shown for the viewer's position, and for one script which pillars carry lights and
 * cave ceilings. Parallel tests are off for the whole assembly because the scene list and the
 * input these tests set are static and shared.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TerrainTests
{
    /// <summary>
    /// Only direct children, so the lights and cave pieces under each pillar are not counted as
    /// tiles.
    /// </summary>
    static Transform[] Tiles(GameObject spawner)
    {
        return spawner.transform.Cast<Transform>().ToArray();
    }

    [Theory]
    [InlineData("EndlessTerrain_004")]
    [InlineData("EndlessTerrain_005")]
    public void EndlessTerrainRaisesTilesAndShowsThoseInView(string script)
    {
        GameObject spawner = Scenes.Terrain(script);
        Transform viewer = GameObject.Find("Viewer").transform;
        // The first frame makes the tiles and leaves them all hidden; whether they are shown is
        // only decided on the next frame.
        Scenes.Frames(1);
        Transform[] near = Tiles(spawner);
        Assert.Equal(31 * 31, near.Length);
        Assert.All(near, t => Assert.False(t.gameObject.activeSelf));
        // Ground adds 0..1 and the hill 0..20.
        Assert.All(near, t => Assert.InRange(t.position.y, 0, 21));
        // More than 100 distinct heights show that the noise really varies from tile to tile.
        Assert.True(near.Select(t => t.position.y).Distinct().Count() > 100);

        Scenes.Frames(1);
        // A tile is shown exactly when the viewer at the origin is within 300 of the nearest point
        // of a 20-wide square centred on the tile; |x| - 10, floored at 0, is the distance outside
        // that square along one axis. For example a tile at x 300, z 0 gives 290² = 84100, within
        // 90000, so it is shown.
        Assert.All(near, t => Assert.Equal(Math.Pow(Math.Max(Math.Abs(t.position.x) - 10, 0), 2) + Math.Pow(Math.Max(Math.Abs(t.position.z) - 10, 0), 2) <= 300 * 300, t.gameObject.activeSelf));
        int shown = near.Count(t => t.gameObject.activeSelf);

        // Far from every first tile, all of them are hidden after two frames, yet as many tiles
        // are shown as before, so new tiles must have been made around the viewer.
        viewer.position = new Vector3(5000, 0, 0);
        Scenes.Frames(2);
        Assert.All(near, t => Assert.False(t.gameObject.activeSelf));
        Assert.Equal(shown, Tiles(spawner).Count(t => t.gameObject.activeSelf));
    }

    [Fact]
    public void EndlessTerrain007MovesTheViewerAndStandsPillarsOnTheFlowLayer()
    {
        GameObject spawner = Scenes.Terrain("EndlessTerrain_007");
        Scenes.Frames(1);
        Assert.Equal(20, GameObject.Find("Viewer").transform.position.z);
        Transform[] tiles = Tiles(spawner);
        Assert.Equal(51 * 51, tiles.Length);
        Assert.All(tiles, t => Assert.True(t.localScale.x == 1 && t.localScale.y == 100 && t.localScale.z == 1));
        // Height -320 plus a flow layer of amplitude 0..30.
        Assert.All(tiles, t => Assert.InRange(t.position.y, -320, -290));
        Assert.True(tiles.Select(t => t.position.y).Distinct().Count() > 100);
    }

    [Fact]
    public void EndlessTerrain008LightsOnlyWhereTheLightsLayerAndGridPassAndCeilingsWhereTheExtremeLayerRises()
    {
        GameObject spawner = Scenes.Terrain("EndlessTerrain_008");
        EndlessTerrain_008 terrain = spawner.GetComponent<EndlessTerrain_008>();
        GameObject.Find("Viewer").transform.position = new Vector3(-500, 0, -50);
        Scenes.Frames(1);
        Assert.Equal(CameraClearFlags.SolidColor, terrain.cam.clearFlags);
        // The private chunk dictionary is read through reflection only to get a chunk whose
        // getNoise lets the test recompute the script's own rules for each pillar.
        IDictionary chunks = (IDictionary)typeof(EndlessTerrain_008).GetField("terrainChunkDictionary", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(terrain);
        EndlessTerrain_008.TerrainChunk noise = chunks.Values.Cast<EndlessTerrain_008.TerrainChunk>().First();
        int lights = 0, ceilings = 0;
        foreach (Transform pillar in spawner.transform)
        {
            // Each rule is sampled at the pillar's x and z, at height -10.
            Vector3 at = new Vector3(pillar.position.x, -10, pillar.position.z);
            float period = noise.getNoise(at, terrain.lightsPeriod);
            Vector3 lightsSlow = terrain.lightsSlow;
            lightsSlow.x *= period;
            float sample = noise.getNoise(at, Vector3.Lerp(lightsSlow, terrain.lightsHigh, period));
            int density = (int)noise.getNoise(at, Vector3.Lerp(terrain.lightsDensitySlow, terrain.lightsDensityHigh, noise.getNoise(at, terrain.lightsDensityPeriod)));
            Light light = pillar.Cast<Transform>().Select(c => c.GetComponent<Light>()).FirstOrDefault(l => l != null);
            // A light is expected exactly when the sample beats the threshold and both x and z are
            // within 0.5 of a multiple of density. The form ((a % d) + d) % d keeps the remainder
            // non-negative for negative coordinates: x -7 with density 4 gives -3, then 1, then 1,
            // so no light there.
            Assert.Equal(sample > terrain.ligthThreshold && (at.x % density + density) % density < 0.5 && (at.z % density + density) % density < 0.5, light != null);
            if (light != null)
            {
                lights++;
                Assert.NotEqual(Color.white, light.color);
                // The light's colour must not be white and must match the emission colour of the
                // pillar's first child.
                Assert.Equal(light.color, pillar.GetChild(0).GetComponent<Renderer>().material.GetColor("_EmissionColor"));
            }
            float extreme = -10 + noise.getNoise(at, Vector3.Lerp(terrain.extremeSlow, terrain.extremeHigh, noise.getNoise(at, terrain.extremePeriod)));
            bool ceiling = pillar.Cast<Transform>().Any(c => c.gameObject.name == "Pillar_cave(Clone)");
            // A cave ceiling child is expected exactly when the extreme layer, -10 plus its noise,
            // rises above the pillar's y.
            Assert.Equal(extreme > pillar.position.y, ceiling);
            ceilings += ceiling ? 1 : 0;
        }
        // Both kinds must appear at least once, so the rules are really tested for both outcomes.
        Assert.InRange(lights, 1, 2600);
        Assert.InRange(ceilings, 1, 2600);
    }

    [Fact]
    public void PillarGeneratorRaisesEachPillarByAboutNoneOrAHundred()
    {
        GameObject spawner = Scenes.Terrain("PillarGenerator");
        Scenes.Frames(1);
        Transform[] tiles = Tiles(spawner);
        Assert.Equal(51 * 51, tiles.Length);
        // The step is steep but not sharp: a few tiles near noise 0.5 land between.
        Assert.All(tiles, t => Assert.InRange(t.position.y, 0, 100));
        // Integer maths: 2601 * 9 / 10 is 2340, so more than 2340 tiles must lie within 1 of 0 or
        // of 100.
        Assert.True(tiles.Count(t => t.position.y < 1 || t.position.y > 99) > tiles.Length * 9 / 10);
        Assert.Contains(tiles, t => t.position.y > 99);
        Assert.Contains(tiles, t => t.position.y < 1);
    }

    [Fact]
    public void PillarGenerator006VisitsThirteenByThirteenFourUnitCells()
    {
        GameObject spawner = Scenes.Terrain("PillarGenerator_006");
        // The viewer at x 41, z -39 falls in the 4-unit cells at 40 and -40; six cells each way
        // gives 16 to 64 on x and -64 to -16 on z, which is 13 by 13 cells.
        GameObject.Find("Viewer").transform.position = new Vector3(41, 0, -39);
        Scenes.Frames(1);
        Transform[] tiles = Tiles(spawner);
        Assert.Equal(13 * 13, tiles.Length);
        Assert.Equal(16, tiles.Min(t => t.position.x));
        Assert.Equal(64, tiles.Max(t => t.position.x));
        Assert.Equal(-64, tiles.Min(t => t.position.z));
        Assert.Equal(-16, tiles.Max(t => t.position.z));
        Assert.All(tiles, t => Assert.True(t.position.x % 4 == 0 && t.position.z % 4 == 0 && t.localScale.x == 4 && t.localScale.y == 100));
    }
}
