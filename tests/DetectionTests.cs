/*
 * Builds small scenes of box and capsule colliders around a guard at the origin and queries the
 * guard's AIDetector directly, so each result depends only on where objects stand when the query
 * is made. Thief tags its capsule Player, the tag the queries ask for, while crates and walls stay
 * untagged. Guard sets the test mask to all layers and switches the scope test and the cache on or
 * off. Host.Step is needed only where trigger events must be delivered.
 */
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>
/// Detection: AIDetector's near and scope tests over the scene's colliders, its
/// AIDetectorCache trigger, and the Torch's light and beam.
/// </summary>
public class DetectionTests
{
    public DetectionTests() { Host.Reset(); }

    private static GameObject Box(string name, Vector3 position, Vector3 size, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    private static GameObject Thief(Vector3 position)
    {
        GameObject go = new GameObject("Thief");
        go.tag = "Player";
        go.transform.position = position;
        go.AddComponent<CapsuleCollider>();
        return go;
    }

    /// <summary>A guard at the origin looking along +Z, eye 1.5 up, near radius 3, scope 90 degrees over 8.</summary>
    private static AIDetector Guard(bool scope, bool cache = false)
    {
        GameObject go = new GameObject("Guard");
        // Add takes pairs of private field name and value. The mask covers every layer, so only
        // the tag decides whether a collider counts.
        AIDetector detector = Add<AIDetector>(go, "_testMask", (LayerMask)Physics.AllLayers, "_useCache", cache);
        AIDetector.ScopeTest test = (AIDetector.ScopeTest)Host.GetField(detector, "_scopeTest");
        test.enabled = scope;
        test.eyeLevel = 1.5f;
        test.distance = 8f;
        return detector;
    }

    #region Near test
    /// <summary>
    /// From the eye at (0, 1.5, 0), the thief's centre is √6.5 ≈ 2.55 m away, inside radius 3.
    /// Moved to x = -4 it is √18.5 ≈ 4.30 m away, outside 3 but inside 5. The untagged crate is
    /// closer but never matches.
    /// </summary>
    [Fact]
    public void NearTestFindsTaggedCollidersWithinRadius()
    {
        AIDetector guard = null;
        GameObject thief = null;
        Scene(() => {
            guard = Guard(false);
            thief = Thief(new Vector3(-2f, 1f, -1.5f));
            Box("Crate", new Vector3(1f, 0.5f, 0f), Vector3.one);
        });

        AIDetectInfo info;
        Assert.True(guard.IsNear("Player", out info));
        Assert.Same(thief.collider, info.collider);
        Assert.True(info.isNearBy);
        Assert.False(info.isInScope);
        Assert.Equal(Vector3.Distance(new Vector3(0f, 1.5f, 0f), new Vector3(-2f, 1f, -1.5f)), info.distance, 4);
        Assert.True(guard.CanDetect("Player"));
        Assert.False(guard.IsNear("Finish"));

        thief.transform.position = new Vector3(-4f, 1f, -1.5f);
        Assert.False(guard.IsNear("Player"));
        Assert.False(guard.CanDetect(thief.collider));
        guard.nearRadius = 5f;
        Assert.True(guard.IsNear("Player"));
    }
    #endregion

    #region Scope test
    /// <summary>
    /// From the eye, the thief at (1, 1, 6) is about 9.5 degrees off forward and 6.1 m away. At (5,
    /// 1, 4) he is 51 degrees off, past the 45 degree half angle, and at (0, 1, 9) he is 9.0 m
    /// away, past 8. The 6 m wide wall at z = 3 lies between them. Near stays false throughout,
    /// since 6.1 exceeds radius 3.
    /// </summary>
    [Fact]
    public void ScopeTestSeesTaggedCollidersInFrontUnlessBlocked()
    {
        AIDetector guard = null;
        GameObject thief = null, wall = null;
        Scene(() => {
            guard = Guard(true);
            thief = Thief(new Vector3(1f, 1f, 6f));
            wall = Box("Wall", new Vector3(0f, 1f, 3f), new Vector3(6f, 3f, 0.2f));
            wall.SetActive(false);
        });

        AIDetectInfo info;
        Assert.True(guard.CanDetect("Player", out info));
        Assert.True(info.isInScope);
        Assert.False(info.isNearBy);
        Assert.True(guard.InScope(thief.collider));

        // Outside the half angle, behind, beyond the scope distance, or behind a wall: not seen.
        thief.transform.position = new Vector3(5f, 1f, 4f);
        Assert.False(guard.InScope("Player"));
        thief.transform.position = new Vector3(0f, 1f, -6f);
        Assert.False(guard.InScope("Player"));
        thief.transform.position = new Vector3(0f, 1f, 9f);
        Assert.False(guard.InScope("Player"));
        thief.transform.position = new Vector3(1f, 1f, 6f);
        wall.SetActive(true);
        Assert.False(guard.InScope("Player"));
        Assert.False(guard.CanDetect("Player", out info));

        // Turning the guard round brings a thief behind him into view.
        wall.SetActive(false);
        thief.transform.position = new Vector3(0f, 1f, -6f);
        guard.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Assert.True(guard.InScope("Player"));
    }

    /// <summary>
    /// The near thief, 2.06 m behind, is only near; the far one, 6 m ahead, is only in scope. Both
    /// flags are reported, and the collider is the one in scope until the scope test is turned off.
    /// </summary>
    [Fact]
    public void DetectionReportsBothProximitiesAndScopeFirst()
    {
        AIDetector guard = null;
        GameObject near = null, far = null;
        Scene(() => {
            guard = Guard(true);
            near = Thief(new Vector3(0f, 1f, -2f));
            far = Thief(new Vector3(0f, 1f, 6f));
        });

        AIDetectInfo info;
        Assert.True(guard.CanDetect("Player", out info));
        Assert.True(info.isNearBy);
        Assert.True(info.isInScope);
        Assert.Same(far.collider, info.collider);

        guard.enableScope = false;
        Assert.True(guard.CanDetect("Player", out info));
        Assert.False(info.isInScope);
        Assert.Same(near.collider, info.collider);
    }
    #endregion

    #region Cache
    /// <summary>
    /// The cache is a 10 m trigger sphere on a child, and its count changes only after Host.Step
    /// delivers trigger events. The thief at z = 20 is outside and at z = 7 inside; once the guard
    /// moves to z = -5, the thief is 12 m away and counts as having left.
    /// </summary>
    [Fact]
    public void CacheTriggerCountsCollidersEnteringAndLeavingWithoutBlockingTheView()
    {
        AIDetector guard = null;
        GameObject thief = null;
        Scene(() => {
            guard = Guard(true, true);
            thief = Thief(new Vector3(0f, 1f, 20f));
        });
        AIDetectorCache cache = guard.GetComponentInChildren<AIDetectorCache>();
        SphereCollider sphere = (SphereCollider)cache.collider;
        Assert.True(sphere.isTrigger);
        Assert.Equal(10f, sphere.radius);

        Host.Step();
        Assert.Equal(0, cache.detectedCount);
        thief.transform.position = new Vector3(0f, 1f, 7f);
        Host.Step();
        Assert.Equal(1, cache.detectedCount);
        Assert.Contains("Collided with: Thief", Host.Logs);
        // The guard's eye is inside his own cache sphere, which does not hide the thief.
        Assert.True(guard.InScope("Player"));

        // The sphere moves with the guard.
        guard.transform.position = new Vector3(0f, 0f, -5f);
        Host.Step();
        Assert.Equal(0, cache.detectedCount);
    }

    /// <summary>
    /// With an empty cache layer name, the error is logged and no AIDetectorCache is built.
    /// </summary>
    [Fact]
    public void CacheWithoutLayerNameIsRefused()
    {
        Scene(() => {
            AIDetector guard = Guard(false, true);
            Host.SetField(guard, "_cacheLayer", "");
        });

        Assert.Contains(Host.Logs, l => l.Contains("You must specify a cache layer name"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<AIDetectorCache>());
    }
    #endregion

    #region Torch
    /// <summary>
    /// The beam sits on layer 2, Unity's Ignore Raycast layer, and the torch casts against layer 1
    /// (Default) only. The wall's near face is at z = 5.5, so the beam is 5.5 m long and centred
    /// halfway, at 2.75. With the wall moved to 12, past the light's range of 10, nothing is hit
    /// and the length stays.
    /// </summary>
    [Fact]
    public void TorchCutsItsBeamAtWhatItHitsAndSwitchesWithTheComponent()
    {
        Torch torch = null;
        CapsuleCollider beam = null;
        GameObject wall = null;
        Scene(() => {
            GameObject go = new GameObject("Torch");
            go.AddComponent<Light>().range = 10f;
            GameObject beamObject = new GameObject("Beam");
            beamObject.layer = 2;
            beamObject.transform.parent = go.transform;
            beam = beamObject.AddComponent<CapsuleCollider>();
            beam.isTrigger = true;
            torch = Add<Torch>(go, "_beamCollider", beam, "_resizeCollider", true, "_layerMask", (LayerMask)1);
            wall = Box("Wall", new Vector3(0f, 0f, 6f), new Vector3(4f, 4f, 1f));
        });

        Host.Run(0.1f);
        Assert.Equal(5.5f, beam.height, 3);
        Assert.Equal(new Vector3(0f, 0f, 2.75f), beam.transform.localPosition);

        // Nothing within the light's range: the beam keeps its last length.
        wall.transform.position = new Vector3(0f, 0f, 12f);
        Host.Run(0.1f);
        Assert.Equal(5.5f, beam.height, 3);

        // Disabling the Torch component switches its light and its beam collider off with it, and
        // enabling it turns both back on.
        torch.enabled = false;
        Assert.False(torch.light.enabled);
        Assert.False(beam.enabled);
        torch.enabled = true;
        Assert.True(torch.light.enabled);
        Assert.True(beam.enabled);
    }
    #endregion
}
