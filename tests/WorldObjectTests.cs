/*
 * Checks damage areas, structures and the canvas collider builder on a hand-built world. NewWorld
 * adds only a GameScene and an AudioManager, and Obj places box-collider objects under it, so
 * later searches of world.transform find whatever the components spawn. Damage areas get a
 * gravity-free Rigidbody moving along x toward a CharacterBase at x = 4. Structures are trigger
 * boxes with an Animator that objects on layer 12 break. The VR test builds UI under a canvas and
 * switches the static InputManager.isVR on for a few steps, then back off.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Damage areas, structures and the VR canvas colliders, on a bare GameScene.
public class WorldObjectTests : TestBase
{
    /// <summary>
    /// Set by NewWorld, which every test except the canvas one calls first.
    /// </summary>
    GameObject world;

    GameObject Obj(string name, Vector3 pos, int layer = 0, bool trigger = false)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.SetParent(world.transform);
        go.transform.position = pos;
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }

    void NewWorld()
    {
        world = new GameObject("World");
        world.AddComponent<GameScene>();
        new GameObject("Audio").AddComponent<AudioManager>();
    }

    CharacterBase Character(Vector3 pos, float hp = 1000f)
    {
        var c = Obj("Target", pos).AddComponent<CharacterBase>();
        c.HP = hp;
        return c;
    }

    DamageArea Area(Vector3 pos, float speed, float mass = 10f)
    {
        GameObject go = Obj("Area", pos);
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        // Moving only along x carries an area from the origin toward the target at x = 4.
        body.velocity = new Vector3(speed, 0, 0);
        var area = go.AddComponent<DamageArea>();
        area.mass = mass;
        return area;
    }

    [Fact]
    public void FastDamageAreaDamagesTheCharacterItHits()
    {
        NewWorld();
        CharacterBase target = Character(new Vector3(4, 0, 0));
        DamageArea area = Area(Vector3.zero, 30f);
        Host.Step(20);
        // Speed 30 and mass 10 match the expected loss of 300 ± 1, i.e. 30 × 10.
        Assert.Equal(30f, area.speed, 1);
        Assert.InRange(target.HP, 1000 - 300 - 1, 1000 - 300 + 1);
    }

    [Theory]
    [InlineData("below the default speed line", 1000f)]
    [InlineData("own parent", 1000f)]
    [InlineData("invincible target", 1000f)]
    [InlineData("dead target", 0f)]
    [InlineData("trigger only", 993f)]
    [InlineData("at rest, touching from the start", 1000f)]
    public void DamageArea_Rules(string situation, float hpAfter)
    {
        NewWorld();
        // Only the dead case starts at 0 HP, and it must stay there.
        CharacterBase target = Character(new Vector3(4, 0, 0), situation == "dead target" ? 0f : 1000f);
        DamageArea area;
        if (situation == "trigger only")
        {
            // A still area already overlapping the target, marked trigger-only with a fixed damage
            // of 7, takes 1000 down to 993.
            area = Area(new Vector3(4, 0, 0), 0f);
            area.GetComponent<BoxCollider>().isTrigger = true;
            Scenes.Set(area, "isTriggerOnly", true);
            Scenes.Set(area, "fixedDamage", 7f);
        }
        else if (situation.StartsWith("at rest")) area = Area(new Vector3(4.5f, 0, 0), 0f);
        else area = Area(Vector3.zero, situation.StartsWith("below") ? 4f : 30f);
        // An area whose parent is the target does not hurt it.
        if (situation == "own parent") area.parent = target.gameObject;
        Host.Step(1);
        // Invincibility is set after the first step, and the remaining 60 steps leave HP at 1000.
        if (situation == "invincible target") target.Call_C("setInvincibleTime(5)", "p");
        Host.Step(60);
        Assert.Equal(hpAfter, target.HP, 2);
    }

    StructureBase Structure(string tag, Vector3 pos, GameObject breakPrefab = null)
    {
        GameObject go = Obj("House", pos, 0, true);
        go.AddComponent<Animator>();
        var s = go.AddComponent<StructureBase>();
        s.structureTag = tag;
        s.breakObject = breakPrefab;
        return s;
    }

    [Fact]
    public void StructureBreaksOnALayer12TriggerAndLeavesGameScene()
    {
        NewWorld();
        GameObject rubble = Host.CreatePrefab("Rubble");
        GameObject se = Host.CreatePrefab("HoukaiSE");
        se.AddComponent<AudioSource>();
        // The house and the wave below share x = 10 and differ by 0.5 in z, so their trigger boxes
        // overlap.
        StructureBase house = Structure("house", new Vector3(10, 0, 0), rubble);
        house.HoukaiAudio = se;
        Host.Step(2);
        // After two steps the structure is registered and found by its tag.
        Assert.Contains(house, GameScene.instance.AskStructureWithTag("house"));

        Obj("Wave", new Vector3(10, 0, 0.5f), 12);
        Host.Step(1);

        // The rubble is spawned under world at the house's position.
        Transform broken = world.transform.Cast<Transform>().Single(t => t.name == "Rubble(Clone)");
        Assert.Equal(new Vector3(10, 0, 0), broken.position);
        AudioSource houkai = house.GetComponentInChildren<AudioSource>();
        // The HoukaiSE prefab's source, placed under the house, plays the houkai clip once.
        Assert.Equal("houkai", houkai.playedOneShots.Single().clip.name);
        Assert.True(house.GetComponent<Animator>().GetBool("isDown"));
        // A broken structure no longer answers the tag search.
        Assert.Empty(GameScene.instance.AskStructureWithTag("house"));
    }

    [Fact]
    public void Structure_IgnoresOtherLayersAndBreaksOnce()
    {
        NewWorld();
        StructureBase house = Structure("house", Vector3.zero, Host.CreatePrefab("Rubble"));
        Host.Step(2);
        // An overlap on layer 0 breaks nothing.
        GameObject other = Obj("Ball", new Vector3(0, 0, 0.5f), 0);
        Host.Step(2);
        Assert.DoesNotContain(world.transform.Cast<Transform>(), t => t.name == "Rubble(Clone)");
        Assert.False(house.GetComponent<Animator>().GetBool("isDown"));

        // Moving out and back in twice on layer 12 yields a single rubble, so a structure breaks
        // only once.
        other.layer = 12;
        other.transform.position = new Vector3(0, 0, 5);
        Host.Step(2);
        other.transform.position = new Vector3(0, 0, 0.5f);
        Host.Step(2);
        other.transform.position = new Vector3(0, 0, 5);
        Host.Step(2);
        other.transform.position = new Vector3(0, 0, 0.5f);
        Host.Step(2);
        Assert.Single(world.transform.Cast<Transform>(), t => t.name == "Rubble(Clone)");
    }

    [Fact]
    public void TagSearch_FindsTheNearestLiveStructure()
    {
        NewWorld();
        StructureBase near = Structure("house", new Vector3(5, 0, 0));
        StructureBase far = Structure("house", new Vector3(-20, 0, 0));
        // The shop at x = 1 is nearer but excluded by its tag. Of the houses, the one at 5 is
        // nearer to the seeker at 0 than the one at -20.
        Structure("shop", new Vector3(1, 0, 0));
        CharacterBase seeker = Character(Vector3.zero);
        Host.Step(2);

        seeker.Call_C("paramChangeToStructure(house,Open,1)", "p");
        Assert.Equal(1, near.GetComponent<Animator>().GetInteger("Open"));
        Assert.Equal(0, far.GetComponent<Animator>().GetInteger("Open"));

        // Once the near house is destroyed, the same call reaches the far one, so destroyed
        // structures drop out of the search.
        Object.Destroy(near.gameObject);
        Host.Step(1);
        seeker.Call_C("paramChangeToStructure(house,Open,2)", "p");
        Assert.Equal(2, far.GetComponent<Animator>().GetInteger("Open"));
    }

    GameObject Ui(string name, Transform parent, bool image = true, Vector2? size = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        // Image brings its own RectTransform. Without it one is added directly, giving a panel
        // with no graphic.
        if (image) go.AddComponent<Image>();
        else go.AddComponent<RectTransform>();
        if (size.HasValue) go.GetComponent<RectTransform>().sizeDelta = size.Value;
        return go;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CanvasChildren_GetTriggerCollidersInVROnly_ExceptIgnoredHiddenAndInsideButtons(bool vr)
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CreateCollisionForCanvasChild>();
        GameObject shown = Ui("Shown", canvas.transform, size: new Vector2(120, 40));
        GameObject ignored = Ui("Ignored", canvas.transform);
        ignored.AddComponent<IgnoreRayCast>();
        Ui("Hidden", canvas.transform).SetActive(false);
        GameObject button = Ui("Button", canvas.transform);
        button.AddComponent<Button>();
        // A label inside a button gets no collider, while the button itself gets one in VR.
        GameObject label = Ui("Label", button.transform);
        GameObject panel = Ui("Panel", canvas.transform, image: false);
        GameObject nested = Ui("Nested", panel.transform);
        Host.Step(1);
        // isVR is switched on for a few steps and reset to false so later tests start without it.
        InputManager.isVR = vr;
        Host.Step(8);
        InputManager.isVR = false;

        BoxCollider box = shown.GetComponent<BoxCollider>();
        Assert.Equal(vr, box != null);
        Assert.Equal(vr, nested.GetComponent<BoxCollider>() != null);
        Assert.Equal(vr, button.GetComponent<BoxCollider>() != null);
        Assert.Null(ignored.GetComponent<BoxCollider>());
        Assert.Null(canvas.transform.Cast<Transform>().Single(t => t.name == "Hidden").GetComponent<BoxCollider>());
        Assert.Null(label.GetComponent<BoxCollider>());
        // IgnoreRayCast reports Vector2.zero as an invalid raycast location.
        Assert.False(ignored.GetComponent<IgnoreRayCast>().IsRaycastLocationValid(Vector2.zero, null));
        if (!vr) return;
        // The collider takes the RectTransform's 120 × 40 size with depth 0.1, is a trigger, and
        // the child moves 0.1 toward -z.
        Assert.Equal(new Vector3(120, 40, 0.1f), box.size);
        Assert.True(box.isTrigger);
        Assert.Equal(-0.1f, shown.transform.localPosition.z, 4);
        // The image under the imageless panel ends deeper than -0.5, beyond the direct child's
        // -0.1.
        Assert.True(nested.transform.localPosition.z < -0.5f);
    }
}
