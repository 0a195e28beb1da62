using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TerrainTests
{
    [Fact]
    public void PillarGeneratorRaisesEachPillarByAboutNoneOrAHundred()
    {
        Engine.Reset();
        GameObject pillar = new GameObject("Pillar");
        pillar.AddComponent<BoxCollider>();
        Engine.AddPrefab("Pillar", pillar);
        Transform viewer = new GameObject("Viewer").transform;
        PillarGenerator generator = new GameObject("PillarGenerator").AddComponent<PillarGenerator>();
        generator.viewer = viewer;
        Engine.RunFrame(0.02f);

        Transform[] tiles = generator.transform.Cast<Transform>().ToArray();
        Assert.Equal(51 * 51, tiles.Length);
        // The step is steep but not sharp: a few tiles near noise 0.5 land between.
        Assert.All(tiles, t => Assert.InRange(t.position.y, 0, 100));
        Assert.True(tiles.Count(t => t.position.y < 1 || t.position.y > 99) > tiles.Length * 9 / 10);
        Assert.Contains(tiles, t => t.position.y > 99);
        Assert.Contains(tiles, t => t.position.y < 1);
        Assert.All(tiles, t => Assert.Equal(100, t.localScale.y));
    }
}
