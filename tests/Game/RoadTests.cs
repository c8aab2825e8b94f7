/*
 * Builds a road from nothing: a path, a waypoint plotter, a road mesh and a raised overpass mesh
 * that share one path. It runs for three seconds and reads the chunk meshes' vertices back onto
 * the path. The test checks that the path grew, that the chunks tile it contiguously with even
 * lengths, that they reach 300 past the player, and that the overpass chunks start where the road
 * chunks do.
 */
using System.Linq;
using PathCreation;
using UnityEngine;
using Xunit;

public class RoadTests : GameTest
{
    [Fact]
    public void RoadAndItsChunksGrowAheadOfThePlayer()
    {
        // A fixed seed makes the random waypoint placement repeat on every run.
        Random.InitState(7);
        var stage = new Stage();
        var road = stage.Obj("Road");
        stage.Road = road.AddComponent<PathCreator>();
        var plotter = road.AddComponent<RoadAsYouGo>();
        // Equal minimum and maximum pin every waypoint interval to exactly 100.
        plotter.minWaypointInterval = plotter.maxWaypointInterval = 100f;
        var mesh = Mesh(road, stage.Road);
        mesh.minimumAdvanceInterval = 0.5f;
        var overpass = Mesh(stage.Obj("Overpass"), stage.Road);
        overpass.primeRoad = false;
        // The overpass sits 10 units above the road; this offset is subtracted again when its
        // chunks are mapped back onto the path.
        overpass.roadOffset = new Vector3(0f, 10f, 0f);
        stage.AddPlayer();
        stage.Player.follower.StartDistance = 450f;
        stage.Activate();
        Run(0.1f);
        // The path's last point is recorded after 0.1 s; after three more seconds it must have
        // moved more than 50 away.
        var end = stage.Road.path.GetPoint(stage.Road.path.NumPoints - 1);

        Run(3f);
        var path = stage.Road.path;
        Assert.NotEqual(Vector3.zero, path.GetPoint(0));
        Assert.True((path.GetPoint(path.NumPoints - 1) - end).magnitude > 50f);
        var chunks = Chunks(road, Vector3.zero);
        Assert.Equal(chunks.Select(c => c.start), Chunks(overpass.gameObject, overpass.roadOffset).Select(c => c.start), (a, b) => System.Math.Abs(a - b) < 0.05f);
        Assert.Equal(mesh.chunkCount, chunks.Length);
        // The expected chunk length is chunkPathPoints times the mean gap between path points. For
        // example, 10 points on a 1000-long path of 101 points gives 100, and each chunk may
        // differ from that by at most 3%.
        float chunkLength = mesh.chunkPathPoints * path.length / (path.NumPoints - 1);
        for (int i = 0; i < chunks.Length; i++)
        {
            Assert.InRange(chunks[i].end - chunks[i].start, chunkLength * 0.97f, chunkLength * 1.03f);
            // Each chunk must start where the previous one ended, to one decimal place.
            if (i > 0) Assert.Equal(chunks[i - 1].end, chunks[i].start, 1);
        }
        Assert.True(chunks[^1].end > Player.DistanceOnPath + 300f);
        Assert.True(Vector3.Distance(path.GetPointAtDistance(Player.Follower.DistanceOnPath), Player.Follower.transform.position) < 0.01f);
    }

    /// <summary>A road mesh over the path, with the hit components its chunks copy.</summary>
    static IncrementalRoadMesh Mesh(GameObject road, PathCreator path)
    {
        Stage.Add<Hitable>(road);
        Stage.Add<HitParticleDisplay>(road);
        var mesh = Stage.Add<IncrementalRoadMesh>(road);
        mesh.pathCreator = path;
        return mesh;
    }

    /// <summary>Where each road chunk begins and ends along the path, in path order; fails if a chunk's edge is off the path.</summary>
    static (float start, float end)[] Chunks(GameObject road, Vector3 offset) => road.GetComponentsInChildren<MeshFilter>().Select(f =>
    {
        var v = f.sharedMesh.vertices;
        // The first two vertices are read as the left and right edge at the chunk's start, and
        // vertices Length-8 and Length-7 as the pair at its end.
        return (Along(v[0], v[1], offset), Along(v[v.Length - 8], v[v.Length - 7], offset));
    }).OrderBy(c => c.Item1).ToArray();

    static float Along(Vector3 left, Vector3 right, Vector3 offset)
    {
        // The midpoint of the edge pair, minus the offset, must lie within 0.05 of the path before
        // its distance along the path is used.
        var center = (left + right) / 2f - offset;
        Assert.True(Vector3.Distance(Player.PlayerPathCreator.path.GetClosestPointOnPath(center), center) < 0.05f);
        return Player.PlayerPathCreator.path.GetClosestDistanceAlongPath(center);
    }
}
