/*
 * Tests CityCreator's seeded city generator. Build sets up a GameScene, a city with tiny prefabs
 * and a one-triangle tile mesh, and steps twice; the tests then read the chunk meshes that are
 * direct children of the city, telling road from ground by material name. From the first vertex of
 * each road triangle they rebuild tile coordinates to find main roads, which cross the whole map,
 * and sub roads, and they check trees, lights and houses and that one seed always gives one
 * layout.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CityTests : TestBase
{
    static GameObject Asset(string name) => Host.CreatePrefab(name);

    static StructureBase House(string name, float x, float y)
    {
        var house = Asset(name).AddComponent<StructureBase>();
        house.size = new Vector2(x, y);
        return house;
    }

    // A 200 x 200 city: 2 x 2 chunks of 100, 100 x 100 tiles of one triangle each.
    static CityCreator Build(int seed, int size = 200)
    {
        new GameObject("world").AddComponent<GameScene>();
        var city = new GameObject("city").AddComponent<CityCreator>();
        (city.seed, city.width, city.hight) = (seed, size, size);
        (city.fieldParentPrefab, city.loadPrefab1, city.StructureRoot) = (Asset("chunk"), Asset("tile"), new GameObject("structures").transform);
        // Each tile is one triangle of three vertices, so a 100 × 100 tile map gives 30 000
        // vertices over all chunk meshes.
        city.loadPrefab1.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward }, triangles = new[] { 0, 1, 2 } };
        city.Structurs = new List<StructureBase> { House("house", 4, 4), House("shop", 6, 4) };
        city.accesory = new List<StructureBase> { House("bench", 2, 2) };
        (city.treePrefabs, city.lightPrefabs) = (new List<GameObject> { Asset("tree") }, new List<GameObject> { Asset("light") });
        (city.loadMaterial, city.jimenMaterial) = (new Material { name = "road" }, new Material { name = "ground" });
        Host.Step(2);
        return city;
    }

    [Fact]
    public void ASeededCityLaysRoadsGroundTreesLightsAndHousesInChunks()
    {
        CityCreator city = Build(42);

        // Chunk meshes are the MeshFilters directly under the city, grouped by material name; 2 ×
        // 2 chunks must give four road and four ground meshes.
        var chunks = city.GetComponentsInChildren<MeshFilter>().Where(f => f.transform.parent == city.transform).ToLookup(f => f.GetComponent<MeshRenderer>().material.name);
        Assert.Equal((4, 4), (chunks["road"].Count(), chunks["ground"].Count()));
        Assert.All(chunks.SelectMany(f => f), f => Assert.Same(f.sharedMesh, f.GetComponent<MeshCollider>().sharedMesh));
        Assert.Equal(100 * 100 * 3, chunks.SelectMany(f => f).Sum(f => f.sharedMesh.vertices.Length));
        // Main roads cross the whole map; sub roads join them.
        var tiles = chunks["road"].SelectMany(f => f.sharedMesh.vertices.Where((v, i) => i % 3 == 0)).Select(v => ((int)v.x / 2, (int)v.z / 2)).ToList();
        // A column with at least 99 of the 100 road tiles counts as a main road; the same is done
        // for rows on the next line.
        var mainX = tiles.GroupBy(t => t.Item1).Where(g => g.Count() >= 99).Select(g => g.Key).ToList();
        var mainY = tiles.GroupBy(t => t.Item2).Where(g => g.Count() >= 99).Select(g => g.Key).ToList();
        Assert.NotEmpty(mainX.Concat(mainY));
        // At least one road tile must lie off every main row and column: a sub road.
        Assert.Contains(tiles, t => !mainX.Contains(t.Item1) && !mainY.Contains(t.Item2));

        var planted = city.StructureRoot.GetComponentsInChildren<Transform>().Select(t => t.name).ToList();
        Assert.True(planted.Contains("tree(Clone)") && planted.Contains("light(Clone)"));
        var houses = city.GetComponentsInChildren<StructureBase>();
        Assert.Contains(houses, h => Mathf.Abs(h.transform.eulerAngles.y - 180) > 1); // along a road, not a gap filler
        Assert.All(houses, h => Assert.Equal(city.transform, h.transform.parent.parent)); // in chunk parents
        // GameScene's count for a null tag must equal the houses under the city plus the
        // structures under StructureRoot.
        Assert.Equal(houses.Length + city.StructureRoot.GetComponentsInChildren<StructureBase>().Length, GameScene.instance.AskStructureWithTag(null).Count);
    }

    [Fact]
    public void AMapNotAMultipleOf100GetsChunksForItsRest()
    {
        // A 150 m map still needs 2 × 2 chunks, 100 m plus a 50 m rest on each side, so four road
        // meshes.
        CityCreator city = Build(42, 150);
        Assert.Equal(4, city.GetComponentsInChildren<MeshFilter>().Count(f => f.transform.parent == city.transform && f.GetComponent<MeshRenderer>().material.name == "road"));
    }

    [Fact]
    public void TheSameSeedGivesTheSameCityAndAnotherSeedAnother()
    {
        var layouts = new[] { 7, 7, 8 }.Select(seed =>
        {
            // Host.Clear runs before each build so the cities don't mix; the two builds with seed
            // 7 must list the same names at the same positions, and seed 8 must differ.
            Host.Clear();
            CityCreator city = Build(seed);
            return city.GetComponentsInChildren<Transform>().Concat(city.StructureRoot.GetComponentsInChildren<Transform>()).Select(t => t.name + t.position).ToList();
        }).ToList();

        Assert.Equal(layouts[0], layouts[1]);
        Assert.NotEqual(layouts[0], layouts[2]);
    }
}
