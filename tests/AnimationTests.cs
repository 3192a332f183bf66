/*
 * Tests animation helpers on bare GameObjects that are advanced one frame at a time with
 * Host.Step: IdleControl's blinking, lip sync and heart sound; MyLookAt, TargetChaser, Wrist and
 * RotationCanceller following their targets; IKOptionControll weights with MeshBaker's periodic
 * baking into a collider; and CharacterBase footprints. Each test wires its components, steps once
 * with the inputs at rest, then moves the inputs and steps again before asserting.
 * InspectorField.Set at the end writes a named field through Scenes.Set and returns the component,
 * so a test can chain several fields onto one AddComponent call.
 */
using System.Collections.Generic;
using System.Linq;
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

public class AnimationTests : TestBase
{
    [Fact]
    public void IdleControlBlinksLipSyncsAndSetsTheHeartVolume()
    {
        // Seeding Unity's random generator keeps the blink timing the same on every run, and the
        // 600-frame loop below depends on a full blink landing inside it.
        Random.InitState(3);
        new GameObject("AudioManager").AddComponent<AudioManager>();
        var idle = new GameObject("Mina").AddComponent<IdleControl>();
        // Blend shape 0 and shape blinkR (1) are the ones checked for blinking, and shapes 2 to 9
        // are the lip-sync keys, because Enumerable.Range(2, 8) yields 2, 3, …, 9.
        SkinnedMeshRenderer face = idle.faceMesh = idle.gameObject.AddComponent<SkinnedMeshRenderer>();
        idle.blinkR = 1;
        idle.eyesBlendShapeL = idle.eyesBlendShapeR = new List<int>();
        idle.LipsyncKeys = Enumerable.Range(2, 8).ToList();
        // The heart assertion expects maxDistance 6 with this local scale of 3.
        idle.transform.localScale = Vector3.one * 3;
        var heart = idle.gameObject.AddComponent<AudioSource>();
        // "hart" is the field name as the component declares it, written through the inspector
        // helper.
        idle.Set("hart", heart);
        Host.Step();

        idle.setLipsyncString("あい", 1f);
        // most keeps each of the first five shapes' peak weight over the loop, so an assertion
        // sees a value even if it was reached only briefly.
        var most = new float[5];
        bool closed = false, reopened = false;
        for (int i = 0; i < 600; i++)
        {
            Host.Step();
            for (int k = 0; k < most.Length; k++) most[k] = face.GetBlendShapeWeight(k) > most[k] ? face.GetBlendShapeWeight(k) : most[k];
            closed |= face.GetBlendShapeWeight(0) > 99f;
            // reopened can turn true only after closed has been seen, so a shape that begins at 0
            // does not count as a finished blink.
            reopened |= closed && face.GetBlendShapeWeight(0) < 1f;
        }

        Assert.True(reopened && most[1] > 99f); // both eyes blinked
        // Shape 4 is the third lip-sync key; "あい" must never move it.
        Assert.True(most[2] > 50f && most[3] > 50f && most[4] == 0); // "a" then "i"
        Assert.Equal((0.5f, 6f), (heart.volume, heart.maxDistance));

        idle.setLipsyncString("ーあ", 1f); // a long vowel with nothing before it: "a" still follows
        float a = 0;
        // Host.Step sits in the for iterator, so the first weight is read before any step and the
        // last step is never read; the peak is kept over the 30 reads.
        for (int i = 0; i < 30; i++, Host.Step()) a = face.GetBlendShapeWeight(2) > a ? face.GetBlendShapeWeight(2) : a;
        Assert.True(a > 50f);
    }

    [Fact]
    public void LookAtChaserWristAndRotationCancellerFollowTheirTargets()
    {
        Transform target = new GameObject().transform, elbow = new GameObject().transform, gaze = new GameObject().transform, body = new GameObject().transform;
        var head = new GameObject().AddComponent<MyLookAt>().Set("speed", 1f);
        (head.target, head.viewPoint) = (target, head.transform);
        var chaser = new GameObject().AddComponent<TargetChaser>();
        // With the target at x 20 this chaser is expected to end at local (1, 0, 0), which equals
        // maxDistance 2 times weight 0.5.
        var local = new GameObject().AddComponent<TargetChaser>().Set("maxDistance", 2f).Set("weight", 0.5f).Set("targetAxis", TargetChaser.Axis.all);
        (chaser.target, local.target, local.isLocalChase) = (target, target, true);
        var wrist = new GameObject().AddComponent<Wrist>().Set("target", elbow).Set("rate", 0.5f);
        elbow.localRotation = Quaternion.Euler(0, 10, 0);
        var canceller = new GameObject().AddComponent<RotationCanceller>();
        (canceller.gazeTarget, canceller.target) = (gaze, body);
        // This first step runs with every target at rest, so the frame after it is the one that
        // sees the moves.
        Host.Step();

        target.position = new Vector3(20, 0, 0);
        elbow.localRotation = Quaternion.Euler(0, -30, 0); // across 0 / 360
        gaze.position = new Vector3(1, 0, 2);
        gaze.rotation = Quaternion.Euler(0, 90, 0);
        Host.Step();

        // One step at speed 1 must turn the head fully towards the target at (20, 0, 0), so its
        // forward must be within 0.01 of +x.
        Assert.True(Vector3.Distance(Vector3.right, head.transform.forward) < 0.01f);
        Assert.Equal((new Vector3(20, 0, 0), new Vector3(1, 0, 0)), (chaser.transform.position, local.transform.localPosition));
        // The expected 340 is read back from localEulerAngles, which reports angles in 0 to 360,
        // so the wrap past 0 has to come out positive.
        Assert.Equal(340f, wrist.transform.localEulerAngles.y, 2);
        // The expected body pose is the gaze's pose inverted: position (1, 0, 2) becomes (-1, 0,
        // -2) and yaw 90 becomes -90, read back as 270.
        Assert.Equal(new Vector3(-1, 0, -2), body.position);
        Assert.Equal(270f, body.eulerAngles.y, 1);
    }

    [Fact]
    public void IkWeightsAreSetAndTheMeshIsBakedIntoTheCollider()
    {
        var ik = new GameObject("ik").AddComponent<IKOptionControll>();
        ik.ik = ik.gameObject.AddComponent<FullBodyBipedIK>();
        ik.lookAtIk = ik.gameObject.AddComponent<LookAtIK>();
        (ik.R_ElbowBend, ik.L_ElbowBend, ik.IKWeight, ik.LookAtWeight) = (0.2f, 0.3f, 0.4f, 0.5f);
        var skin = ik.gameObject.AddComponent<SkinnedMeshRenderer>();
        // A three-vertex mesh gives the baked collider mesh a vertex count to check.
        skin.sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right } };
        skin.transform.localScale = Vector3.one * 2;
        var baker = skin.gameObject.AddComponent<MeshBaker>();
        baker.interval = 0.5f;
        MeshCollider collider = baker.colider = new GameObject("collider").AddComponent<MeshCollider>();
        // The collider starts inactive so the test can tell when the first bake has happened.
        collider.gameObject.SetActive(false);
        Host.Step(20);

        var solver = ik.ik.solver;
        Assert.Equal(new[] { 0.2f, 0.3f, 0.4f, 0.5f }, new[] { solver.rightArmChain.bendConstraint.weight, solver.leftArmChain.bendConstraint.weight, solver.IKPositionWeight, ik.lookAtIk.solver.IKPositionWeight });
        // With interval 0.5, twenty frames are expected to be too early for the first bake.
        Assert.False(collider.gameObject.activeSelf);
        Host.Step(11);
        // After 31 frames the collider must be active, carry the three baked vertices and have
        // local scale 0.5, the inverse of the renderer's scale 2.
        Assert.Equal((true, 3, Vector3.one * 0.5f), (collider.gameObject.activeSelf, collider.sharedMesh.vertices.Length, collider.transform.localScale));
        Mesh first = collider.sharedMesh;
        Host.Step(30);
        // Unity's == reports a destroyed object as null, which is how the test sees the old mesh
        // was destroyed.
        Assert.True(first == null && collider.sharedMesh != null); // the rebake destroys the mesh before it
    }

    [Fact]
    public void AFootPrintFollowsTheFootForASecondThenFades()
    {
        new GameObject("GameScene").AddComponent<GameScene>();
        var world = new GameObject("world").transform;
        var chara = new GameObject("Mina").AddComponent<CharacterBase>();
        chara.transform.SetParent(world);
        var foot = new GameObject("R foot").transform;
        foot.SetParent(chara.transform);
        foot.localPosition = new Vector3(0.3f, 0.1f, 0.5f);
        GameObject print = Host.CreatePrefab("print");
        // The print prefab gets a "dust" child, which the childCount check later expects to be
        // gone.
        print.AddComponent<FootPrint>().Set("particle", Host.CreatePrefab("dust", print.transform));
        chara.Set("R_FootPrintPos", foot).Set("R_FootPrintPrefab", print);
        Host.Step();

        chara.FootPrint("R");
        Host.Step();
        // GetComponentInChildren searches the whole hierarchy under world, so the test does not
        // fix which object becomes the print's parent.
        var made = world.GetComponentInChildren<FootPrint>();
        // The print lands at the foot's x and z with y 0 instead of the foot's 0.1.
        Assert.Equal(new Vector3(0.3f, 0f, 0.5f), made.transform.position);
        foot.localPosition = new Vector3(1, 0.1f, 1);
        Host.Step(70);
        foot.localPosition = new Vector3(5, 0.1f, 5);
        Host.Step(260);
        // The print followed the foot to (1, 0, 1) during the first 70 frames but not to (5, 0, 5)
        // later, and its dust child is gone by then.
        Assert.Equal((new Vector3(1, 0, 1), 0), (made.transform.position, made.transform.childCount));
        Host.Step(1500);
        Assert.Null(world.GetComponentInChildren<FootPrint>());
    }
}

// Sets a component's inspector field (public or a private [SerializeField]) as the editor does.
static class InspectorField
{
    /// <summary>
    /// Returning target lets the calls chain, as in AddComponent&lt;T&gt;().Set(…).Set(…).
    /// </summary>
    public static T Set<T>(this T target, string field, object value)
    {
        Scenes.Set(target, field, value);
        return target;
    }
}
