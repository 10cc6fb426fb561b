/*
 * Covers four areas against the Host test runtime: an XML content round trip, ray and triangle
 * edge queries, and collectables that are picked up or time out. WriteLevel builds one temporary
 * file, and both content tests open it with XmlContentReader, read it through groups and sets, and
 * then delete it. The edge tests either build a mesh collider or pass bare triangle corners to
 * EdgeUtility, then check the points that come back. The collectable tests build inactive objects,
 * set private fields through Host.SetField, activate the objects and advance simulated time with
 * Host.Run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class ContentTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this reset runs before every test and keeps
    /// objects, time and logs from earlier tests out of it.
    /// </summary>
    public ContentTests() { Host.Reset(); }

    #region Content files
    /// <summary>
    /// Writes a Level root holding a name string, a Player group with one value of every kind the
    /// writer offers, and an Items set of two Item groups plus one Note group. It returns the path,
    /// and the caller deletes the file.
    /// </summary>
    private static string WriteLevel()
    {
        // The GUID in "N" form makes the name unique, so repeated or parallel runs never share a
        // file.
        string path = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N") + ".xml");
        XmlContentWriter writer = new XmlContentWriter(path, "Level", XmlHelper.DefaultWriteSettings);
        writer.Open();
        writer.WriteString("name", "House");
        writer.BeginGroup("Player");
        writer.WriteBoolean("alive", true);
        // speed and Speed differ only in case and are stored as two values; the reading test
        // expects speed as an attribute and Speed as an element in the file text.
        writer.WriteFloat("speed", 2.5f);
        writer.WriteFloat("Speed", 7.25f);
        writer.WriteInt("Lives", 3);
        writer.WriteString("Title", "The Thief");
        writer.WriteColor("Tint", new Color(1f, 0.5f, 0.25f, 0.75f));
        writer.WriteColor("glow", new Color(0f, 1f, 0.5f, 1f));
        writer.WriteVec2("Size", new Vector2(1.5f, -2f));
        writer.WriteVec3("position", new Vector3(1f, 2f, -3.5f));
        writer.WriteQuaternion("Rotation", new Quaternion(0f, 0.6f, 0f, 0.8f));
        writer.WriteRect("view", new Rect(0.25f, 0f, 0.5f, 1f));
        writer.WriteFilepath("Map", "levels/house.xml");
        writer.WriteFilepath("icon", "icons/thief.png");
        writer.EndGroup("Player");
        // The Note group shares the set with the Item groups, so reading by element name can be
        // told apart from reading every member.
        writer.BeginSet("Items");
        foreach (string id in new[] { "Vase", "Radio" }) {
            writer.BeginGroup("Item");
            writer.WriteString("id", id);
            writer.EndGroup("Item");
        }
        writer.BeginGroup("Note");
        writer.EndGroup("Note");
        writer.EndSet("Items");
        writer.Close();
        return path;
    }

    [Theory]
    [InlineData("en-US")]
    [InlineData("de-DE")]   // decimal comma, point as group separator: the file keeps its points
    public void WrittenContentReadsBackEveryValueKindFromItsGroupsAndSets(string culture)
    {
        // The culture is set before writing, so the writer and the reader both run under it; the
        // text checks below show that numbers still use points under de-DE.
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        string path = WriteLevel();
        string text = File.ReadAllText(path);
        XmlContentReader reader = new XmlContentReader(path, "Level");
        reader.Open();

        Assert.Contains("<Speed>7.25</Speed>", text);
        Assert.Contains("speed=\"2.5\"", text);
        Assert.Equal("House", reader.ReadString("name", null));
        // Reads on the returned group look names up inside Player, not at the root.
        ContentReader.Group player = reader.ReadGroup("Player");
        Assert.Equal("Player", player.name);
        Assert.True(player.ReadBoolean("alive", false));
        Assert.Equal(2.5f, player.ReadFloat("speed", 0f));
        Assert.Equal(7.25f, player.ReadFloat("Speed", 0f));
        Assert.Equal(3, player.ReadInt("Lives", 0));
        Assert.Equal("The Thief", player.ReadString("Title", null));
        Assert.Equal(new Color(1f, 0.5f, 0.25f, 0.75f), player.ReadColor("Tint", Color.red));
        Assert.Equal(new Color(0f, 1f, 0.5f, 1f), player.ReadColor("glow", Color.red));
        Assert.Equal(new Vector2(1.5f, -2f), player.ReadVec2("Size", Vector2.zero));
        Assert.Equal(new Vector3(1f, 2f, -3.5f), player.ReadVec3("position", Vector3.zero));
        Quaternion rotation = player.ReadQuaternion("Rotation", Quaternion.identity);
        // The quaternion is compared as four floats, so the check is on the stored components; 0.6
        // and 0.8 make a unit rotation.
        Assert.Equal(new[] { 0f, 0.6f, 0f, 0.8f }, new[] { rotation.x, rotation.y, rotation.z, rotation.w });
        Assert.Equal(new Rect(0.25f, 0f, 0.5f, 1f), player.ReadRect("view", new Rect()));
        Assert.Equal("levels/house.xml", player.ReadFilepath("Map"));
        Assert.Equal("icons/thief.png", player.ReadFilepath("icon"));

        // With Item as the element name, only the two Item groups count and they come back in file
        // order; the null on the following line counts all three members, Note included.
        ContentReader.Set items = reader.ReadSet("Items", "Item");
        List<string> ids = new List<string>();
        foreach (ContentReader.Group item in items) {
            ids.Add(item.ReadString("id", null));
        }
        Assert.Equal(2, items.count);
        Assert.Equal(new[] { "Vase", "Radio" }, ids);
        Assert.Equal(3, reader.ReadSet("Items", null).count);

        // The reader starts above the root, so Level must be pushed before Player. After that,
        // plain reads resolve inside the innermost pushed group, and each pop names its group in
        // reverse order.
        reader.PushGroup("Level");
        reader.PushGroup("Player");
        Assert.Equal(3, reader.ReadInt("Lives", 0));
        reader.PopGroup("Player");
        reader.PopGroup("Level");
        reader.Close();
        File.Delete(path);
        // Sets the culture to invariant so that later tests don't run under the culture of this
        // case.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// Names are case sensitive: lives, Jump, Alive, title, tint and Position all miss and return
    /// the given default. A missing group or set, a push out of order, a pop of a group that is not
    /// on top, or a root element with another name throws ArgumentException.
    /// </summary>
    [Fact]
    public void MissingValuesGiveTheDefaultsAndMissingGroupsOrSetsThrow()
    {
        string path = WriteLevel();
        XmlContentReader reader = new XmlContentReader(path, "Level");
        reader.Open();
        ContentReader.Group player = reader.ReadGroup("Player");

        Assert.Equal(9, player.ReadInt("lives", 9));
        Assert.Equal(0.5f, player.ReadFloat("Jump", 0.5f));
        Assert.False(player.ReadBoolean("Alive", false));
        Assert.Equal("none", player.ReadString("title", "none"));
        Assert.Equal(Color.red, player.ReadColor("tint", Color.red));
        Assert.Equal(Vector3.up, player.ReadVec3("Position", Vector3.up));
        Assert.Throws<ArgumentException>(() => reader.ReadGroup("Owner"));
        // Items lies at the root, not inside Player, so the group's own read does not find it.
        Assert.Throws<ArgumentException>(() => player.ReadSet("Items", null));
        Assert.Throws<ArgumentException>(() => reader.PushGroup("Player"));
        reader.PushGroup("Level");
        Assert.Throws<ArgumentException>(() => reader.PushGroup("Owner"));
        Assert.Throws<ArgumentException>(() => reader.PopGroup("Player"));
        reader.Close();
        // The wrong root name is found only on Open, not when the reader is constructed.
        Assert.Throws<ArgumentException>(() => new XmlContentReader(path, "House").Open());
        File.Delete(path);
    }
    #endregion

    #region Edges
    /// <summary>
    /// The floor is a 4 by 4 quad at x = 10. The ray at world (12, 3.5) lands at local (2, 3.5),
    /// where x &lt; z puts it in triangle 1 (vertices 0, 3, 2). From there the edge z = 4 is 0.5
    /// away, the diagonal about 1.06 away and the edge x = 0 is 2 away, so the expected edge runs
    /// from vertex 3 to vertex 2, returned in world space.
    /// </summary>
    [Fact]
    public void NearestEdgeOfTheMeshTriangleHitByARay()
    {
        GameObject floor = new GameObject("Floor");
        floor.transform.position = new Vector3(10f, 0f, 0f);
        MeshCollider collider = floor.AddComponent<MeshCollider>();
        Mesh mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(4f, 0f, 0f), new Vector3(4f, 0f, 4f), new Vector3(0f, 0f, 4f) };
        mesh.triangles = new[] { 0, 2, 1, 0, 3, 2 };
        collider.sharedMesh = mesh;

        RaycastHit hit;
        Assert.True(Physics.Raycast(new Vector3(12f, 5f, 3.5f), Vector3.down, out hit));
        Edge edge = new Edge();
        Assert.True(EdgeUtility.FindNearestEdge(hit, ref edge));

        Assert.Equal(1, hit.triangleIndex);
        Assert.Equal(new Vector3(10f, 0f, 4f), edge.p1);
        Assert.Equal(new Vector3(14f, 0f, 4f), edge.p2);
    }

    /// <summary>
    /// Triangle a, b, c lies in the z = 0 plane. (-1, -1) is nearest vertex a, (1, -1) projects
    /// onto ab at (1, 0), (-1, 1) onto ca at (0, 1), and (2, 2) onto bc at (1, 1). (0.5, 0.5, 3)
    /// lies over the face and drops straight onto it.
    /// </summary>
    [Fact]
    public void ClosestPointAndEdgeOfATriangleByRegion()
    {
        Vector3 a = Vector3.zero, b = new Vector3(2f, 0f, 0f), c = new Vector3(0f, 2f, 0f);
        Edge edge;

        Assert.Equal(a, EdgeUtility.ClosestPoint(new Vector3(-1f, -1f, 0f), a, b, c));
        Assert.Equal(new Vector3(1f, 0f, 0f), EdgeUtility.ClosestPoint(new Vector3(1f, -1f, 0f), a, b, c));
        Assert.Equal(new Vector3(0f, 1f, 0f), EdgeUtility.ClosestPoint(new Vector3(-1f, 1f, 0f), a, b, c));
        Assert.Equal(new Vector3(1f, 1f, 0f), EdgeUtility.ClosestPoint(new Vector3(2f, 2f, 0f), a, b, c));
        Assert.Equal(new Vector3(0.5f, 0.5f, 0f), EdgeUtility.ClosestPoint(new Vector3(0.5f, 0.5f, 3f), a, b, c));

        // (3, -1) lies past b along both ab and bc, so the result is a vertex region: a
        // zero-length edge whose p1 is b.
        Assert.True(EdgeUtility.ClosestEdge(new Vector3(3f, -1f, 0f), a, b, c, out edge));
        Assert.True(edge.isZero && edge.p1 == b);
        Assert.True(EdgeUtility.ClosestEdge(new Vector3(-1f, 1f, 0f), a, b, c, out edge));
        // Edges come back with their corners in the order ab, bc, ca, so the edge for (-1, 1) is c
        // then a.
        Assert.Equal(new[] { c, a }, new[] { edge.p1, edge.p2 });
        Assert.True(EdgeUtility.ClosestEdge(new Vector3(2f, 2f, 0f), a, b, c, out edge));
        Assert.Equal(new[] { b, c }, new[] { edge.p1, edge.p2 });
        // Over the face no edge is nearest, so the call returns false and p1 carries the closest
        // point on the face instead.
        Assert.False(EdgeUtility.ClosestEdge(new Vector3(0.5f, 0.5f, 3f), a, b, c, out edge));
        Assert.Equal(new Vector3(0.5f, 0.5f, 0f), edge.p1);
    }
    #endregion

    #region Collectables
    /// <summary>
    /// Receives collected items when it sits on the collecting object; the coin ends up in its list
    /// as an Item.
    /// </summary>
    private class Bag : MonoBehaviour, IInventoryDelegate
    {
        public readonly List<Item> items = new List<Item>();

        public void OnAddItem(Item item) { items.Add(item); }
        public void OnRemoveItem(Item item) { items.Remove(item); }
    }

    /// <summary>
    /// The object is built inactive so Host.SetField can set the private timer, variation and
    /// self-destroy fields before SetActive(true) wakes the components. A variation of zero makes
    /// the despawn time exactly timer seconds.
    /// </summary>
    private static Collectable MakeCollectable(Material material, float timer, bool selfDestroy)
    {
        GameObject go = new GameObject("Coin");
        go.SetActive(false);
        go.AddComponent<Renderer>().materials = new[] { material };
        go.AddComponent<SphereCollider>().isTrigger = true;
        Collectable coin = go.AddComponent<Collectable>();
        Host.SetField(coin, "_despawnTimer", timer);
        Host.SetField(coin, "_despawnVariant", 0f);
        Host.SetField(coin, "_selfDestroy", selfDestroy);
        go.SetActive(true);
        return coin;
    }

    [Fact]
    public void CollectorTouchingACollectableTakesItAndItIsCollected()
    {
        Collectable coin = MakeCollectable(new Material(""), 5f, true);
        GameObject player = new GameObject("Player");
        // The coin's trigger sphere at the origin and a default capsule 3 m away don't touch, so
        // the first 0.1 s leaves the bag empty; at 0.5 m they overlap.
        player.transform.position = new Vector3(3f, 0f, 0f);
        player.AddComponent<CapsuleCollider>();
        Bag bag = player.AddComponent<Bag>();
        PlayerCollector collector = player.AddComponent<PlayerCollector>();
        List<Item> told = new List<Item>();
        collector.OnCollect += (who, item) => told.Add(item);
        Host.Run(0.1f);
        Assert.Empty(bag.items);

        player.transform.position = new Vector3(0.5f, 0f, 0f);
        Host.Run(0.1f);

        Assert.Equal(new Item[] { coin }, bag.items);
        Assert.Equal(new Item[] { coin }, told);
        // Unity's == reports a destroyed object as null, so this checks that the coin was
        // destroyed once collected.
        Assert.True(coin == null);
    }

    /// <summary>
    /// With a 2 s timer, at 1.5 s the fading coin's alpha is expected near 0.5, while the coin with
    /// fadeOut off stays at 1. By 2.1 s the self-destroying coin is gone and the other is only
    /// deactivated.
    /// </summary>
    [Fact]
    public void UncollectedCollectableFadesOutThenDespawnsOrDeactivates()
    {
        Material material = new Material("");
        Collectable coin = MakeCollectable(material, 2f, true);
        Material still = new Material("");
        Collectable kept = MakeCollectable(still, 2f, false);
        kept.fadeOut = false;
        Host.Run(1.5f);
        Assert.InRange(material.color.a, 0.4f, 0.6f);
        Assert.Equal(1f, still.color.a);
        Assert.False(coin == null);

        Host.Run(0.6f);
        Assert.True(coin == null);
        Assert.False(kept == null);
        Assert.False(kept.gameObject.activeSelf);
    }
    #endregion
}
