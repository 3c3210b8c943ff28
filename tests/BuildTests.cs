/*
 * Checks the parts that work outside a level, on the fresh engine the Game base builds, with no
 * Start call. These are progress saved to a file and read back, the interface language taken from
 * the system culture or a stored choice, a 2D collider outline extruded into a 3D ground mesh,
 * concave outlines triangulated in either winding, and a bought no-ads flag kept across engine
 * resets.
 */
using System.IO;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildTests : Game
{
    [Fact]
    public void ProgressIsKeptBetweenRuns()
    {
        XML xml = new GameObject().AddComponent<XML>();
        xml.Load();
        // Loading from an empty folder is expected to create the progress file with defaults: 100
        // coins, and only the first climber and the first rock open.
        string file = Path.Combine(folder, "progress.7r");
        Assert.True(File.Exists(file));
        Assert.Equal(100, xml.rocksxml.coins);
        Assert.Equal(new[] { true, false, false, false, false, false, false, false, false, false }, xml.rocksxml.people.Select(p => p.unlocked));
        Assert.Equal(new[] { 0, 100, 150, 150, 200, 200, 250, 250, 300, 300 }, xml.rocksxml.people.Select(p => p.unlockCost));
        Assert.Equal(new[] { true, false, false, false, false, false, false }, xml.rocksxml.rocks.Select(r => r.unlocked));
        Assert.Equal(new[] { 0, 100, 150, 200, 250, 300, 400 }, xml.rocksxml.rocks.Select(r => r.unlockCost));

        xml.rocksxml.coins = 7;
        xml.Save();
        XML next = new GameObject().AddComponent<XML>();
        next.Load();
        Assert.Equal(7, next.rocksxml.coins);
        // The saved text must not contain the field name in plain form.
        Assert.DoesNotContain("coins", File.ReadAllText(file));
    }

    [Fact]
    public void LanguageComesFromTheSystemUntilOneIsStored()
    {
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        Locale.Init();
        Assert.Equal(Locale.Lang.RU, Locale.currentLanguage);
        Assert.Equal("RU", PlayerPrefs.GetString("Lang"));

        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Deleting all prefs removes the stored RU, so the German culture decides again and falls
        // back to EN.
        PlayerPrefs.DeleteAll();
        Locale.Init();
        Assert.Equal(Locale.Lang.EN, Locale.currentLanguage);
        PlayerPrefs.SetString("Lang", "RU");
        Locale.Init();
        Assert.Equal(Locale.Lang.RU, Locale.currentLanguage);

        Locale.LoadLocalDescriptionData(JsonUtility.FromJson<DescriptionsData>(Resources.Load<TextAsset>("Langbase").text));
        Assert.Equal("Анна", Locale.GetDescription("peopleName1"));
        // An unknown code comes back unchanged instead of failing.
        Assert.Equal("noSuchCode", Locale.GetDescription("noSuchCode"));
        var hidden = new GameObject();
        hidden.SetActive(false);
        Text text = hidden.AddComponent<Text>();
        hidden.AddComponent<DescriptionLoader>().descriptionCode = "peopleName1";
        // The loader sits on an inactive object, yet switching the language still rewrites its
        // Text.
        Locale.ReloadLang(Locale.Lang.EN);
        Assert.Equal("Anna", text.text);
    }

    [Fact]
    public void TheOutlineBecomesTheGround()
    {
        var rock = new GameObject("Rock");
        rock.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(2, 1), new Vector2(0, 4) };
        rock.AddComponent<Extruder>().Extrude();

        GameObject ground = GameObject.Find("Rock_mesh");
        Assert.Equal(10, ground.layer);
        Assert.True(ground.GetComponent<Rigidbody>().isKinematic);
        Mesh mesh = ground.GetComponent<MeshCollider>().sharedMesh;
        Assert.Equal(10, mesh.vertices.Length);
        // Five points give 2 × 5 = 10 vertices. Each cap splits into 5 − 2 = 3 triangles (3 × 3 ×
        // 2 = 18 indices), and each of the 5 side walls takes two triangles (5 × 6 = 30 indices).
        Assert.Equal(3 * 6 + 5 * 6, mesh.triangles.Length);
        Assert.All(mesh.triangles, i => Assert.InRange(i, 0, 9));
        // The Extruder removes itself once the mesh is built.
        Assert.Null(rock.GetComponent<Extruder>());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ConcaveOutlinesSplitIntoTrianglesThatCoverThem(bool clockwise)
    {
        var outline = new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(2, 1), new Vector2(0, 4), new Vector2(-1, 2) };
        if (clockwise) outline = outline.Reverse().ToArray();
        int[] t = new Triangulator(outline).Triangulate();

        Assert.Equal(3 * 4, t.Length);
        float Area(Vector2 a, Vector2 b, Vector2 c) => ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
        float[] areas = Enumerable.Range(0, 4).Select(i => Area(outline[t[3 * i]], outline[t[3 * i + 1]], outline[t[3 * i + 2]])).ToArray();
        // Signed areas are positive only for counter-clockwise triangles, so both windings must
        // come out counter-clockwise. The shoelace area of the six-point outline is 12, and the
        // four triangles must add up to it.
        Assert.All(areas, a => Assert.True(a > 0));
        Assert.Equal(12f, areas.Sum(System.Math.Abs), 3);
    }

    [Fact]
    public void NoAdsOnlyOnceBought()
    {
        Loader loader = new GameObject().AddComponent<Loader>();
        Assert.False(loader.CheckNoAds());
        loader.SetNoAds();
        // Resetting on the same folder keeps the stored flag, so a new Loader sees the purchase.
        Engine.Reset(folder);
        Assert.True(new GameObject().AddComponent<Loader>().CheckNoAds());
    }
}
