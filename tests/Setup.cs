using UnityEngine;
using Xunit;

// The engine is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    protected SampleScene.Scene scene;

    protected GameTest()
    {
        Debug.quiet = true;
        Host.Reset();
    }

    // The example's scene without the generated level: Ctrl (Database, DPadButtons), camera, HUD,
    // dialogue bar and prefabs, standing on one wide floor. Ctrl is active on return.
    protected SampleScene.Scene Arena()
    {
        scene = SampleScene.Base();
        Ground(Vector3.zero, new Vector3(200, 0.2f, 200));
        scene.ctrl.SetActive(true);
        return scene;
    }

    // A floor block whose top face is centred at top.
    protected GameObject Ground(Vector3 top, Vector3 size)
    {
        GameObject g = SampleScene.Obj("Ground", null, top, "Floor");
        SampleScene.Box(g, size, new Vector3(0, -size.y / 2, 0));
        return g;
    }

    protected GameObject Spawn(GameObject prefab, Vector3 position)
    {
        return Object.Instantiate(prefab, position, Quaternion.identity);
    }

    // The player as ItemsGenerator spawns it: focus sign handed on, Database.player set.
    protected GameObject SpawnPlayer(Vector3 position)
    {
        GameObject p = Spawn(scene.prefabs.player, position);
        p.GetComponent<PlayerMoves>().focusSign = scene.focusSign;
        p.GetComponent<PlayerMoves>().f2 = scene.f2;
        scene.dBase.player = p;
        return p;
    }

    // Holds the keys for the given number of frames, then releases them.
    protected void Hold(int frames, params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) Host.Keys.Add(k);
        Host.Run(frames);
        foreach (KeyCode k in keys) Host.Keys.Remove(k);
    }

    // Presses the keys for one frame and runs one more frame with them released.
    protected void Press(params KeyCode[] keys)
    {
        Hold(1, keys);
        Host.Run(1);
    }

    protected void NoScriptErrors()
    {
        Assert.True(Host.Errors.Count == 0, Host.Errors.Count == 0 ? "" : Host.Errors[0].ToString());
    }
}
