/*
 * Builds every object through Make, which sets layer, position and scale. Each player gets four
 * child probe transforms placed relative to its position. The loop feeds scripted key presses and
 * releases into Input, then steps the engine by 0.02 seconds, 200 times. Every 50 frames it prints
 * the players' physics, sprite and animator state, along with the lights, monster and riser.
 * Afterwards it drives scene loading, the game-over and level-loader scripts, and quitting.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Does the host's part: builds one small scene, runs four seconds of frames with scripted keys
// and prints what the scripts did.
const int Ground = 8;

GameObject Make(string name, float x, float y, float width, float height, int layer = 0)
{
    var made = new GameObject(name) { layer = layer };
    made.transform.position = new Vector3(x, y, 0);
    made.transform.localScale = new Vector3(width, height, 1);
    return made;
}

// The probe is placed at the owner's current position plus the offset before it is parented. A
// player at (-3, 1.2) gets its left ground probe at (-3.5, 0.4).
Transform Probe(GameObject owner, float x, float y)
{
    var probe = Make(owner.name + " probe", owner.transform.position.x + x, owner.transform.position.y + y, 0, 0);
    probe.transform.SetParent(owner.transform);
    return probe.transform;
}

var ground = Make("ground", 0, 0, 40, 1, Ground);
ground.AddComponent<Collider2D>();

var light1 = Make("cave light 1", -3, 3, 2, 2);
var light2 = Make("cave light 2", 3, 3, 2, 2);

GameObject Player<T>(string name, float x, GameObject otherLight) where T : MonoBehaviour, new()
{
    var made = Make(name, x, 1.2f, 1.4f, 1.4f);
    made.AddComponent<Collider2D>();
    made.AddComponent<Rigidbody2D>();
    made.AddComponent<Animator>();
    made.AddComponent<SpriteRenderer>();
    // Declared dynamic because only a MonoBehaviour constraint is known here. The field names
    // below are bound at run time on Player1 or Player2.
    dynamic script = made.AddComponent<T>();
    // A mask with only bit 8 set (256), the ground's layer.
    script.ground = (LayerMask)(1 << Ground);
    script.OtherCaveLight = otherLight;
    script.fallMultiplayer = 1f;
    script.lowJumpMultiplayer = 1f;
    script.bottomPosLeft = Probe(made, -0.5f, -0.6f);
    script.bottomPosRight = Probe(made, 0.5f, -0.6f);
    script.groundPosLeft = Probe(made, -0.5f, -0.8f);
    script.groundPosRight = Probe(made, 0.5f, -0.8f);
    return made;
}

// Each player is handed the cave light on the other player's side.
var player1Object = Player<Player1>("player 1", -3, light2);
var player2Object = Player<Player2>("player 2", 3, light1);

var monster = Make("monster", 0.7f, -0.8f, 1, 1);
monster.AddComponent<Collider2D>();
monster.AddComponent<DamageType>();
monster.AddComponent<MonsterMoveUp>();

var spawner = Make("spawner", 50, 0, 1, 1).AddComponent<spawnPlatforms>();
spawner.leftAncor = Make("left anchor", 48, 1, 1, 1);
spawner.RightAncor = Make("right anchor", 52, 1.5f, 1, 1);
spawner.platform = Make("platform", 0, -50, 1, 1);

var riser = Make("riser", 20, 0, 1, 1).AddComponent<moveUp>();
var ui = Make("ui", 0, 0, 1, 1);
var gameOver = ui.AddComponent<GameOverUI>();
var loader = ui.AddComponent<LoadLvl>();
var quitRequested = false;
// The handler only records the request, which is read after Quit at the end.
Application.quitting += () => quitRequested = true;
SceneManager.sceneLoaded += scene => Console.WriteLine("scene loaded: " + scene.buildIndex);

// frame -> keys pressed (+) and released (-)
var script = new (int frame, KeyCode key, bool down)[]
{
    (0, KeyCode.D, true), (0, KeyCode.LeftArrow, true), (25, KeyCode.D, false), (25, KeyCode.LeftArrow, false),
    (30, KeyCode.Space, true), (31, KeyCode.Space, false), (40, KeyCode.Insert, true), (41, KeyCode.Insert, false),
    (120, KeyCode.S, true), (120, KeyCode.DownArrow, true), (170, KeyCode.S, false), (170, KeyCode.DownArrow, false),
};

// 200 steps of 0.02 s make the four seconds. Prints follow frames 49, 99, 149 and 199.
for (var frame = 0; frame < 200; frame++)
{
    // This frame's presses and releases are applied before the engine step that should see them.
    foreach (var (_, key, down) in script.Where(s => s.frame == frame))
    {
        if (down)
            Input.Press(key);
        else
            Input.Release(key);
    }
    EngineLoop.Step(0.02f);
    if (frame % 50 == 49)
    {
        foreach (var player in new[] { player1Object, player2Object })
        {
            var animator = player.GetComponent<Animator>();
            Console.WriteLine($"t={Time.time:F2} {player.name}: position {player.transform.position} velocity {player.GetComponent<Rigidbody2D>().velocity}"
                + $" flipX {player.GetComponent<SpriteRenderer>().flipX} running {animator.GetBool("PlayRunning")} jump {animator.GetBool("PlayJump")}"
                + $" charging {animator.GetBool("HoldingCharge")} poof {animator.GetBool("PlayPoof")}");
        }
        Console.WriteLine($"t={Time.time:F2} lights {light1.transform.localScale} {light2.transform.localScale}; monster {monster.transform.position}; riser {riser.transform.position}");
    }
}

// Reports the platforms the spawner placed, read through the editor handles' last polyline.
Console.WriteLine($"platforms placed: {UnityEditor.Handles.lastPolyLine.Length}, first at {UnityEditor.Handles.lastPolyLine[0]}, last at {UnityEditor.Handles.lastPolyLine.Last()}");
SceneManager.LoadScene(2);
gameOver.Retry();
loader.LoadByIndex(0);
Console.WriteLine("active scene: " + SceneManager.GetActiveScene().buildIndex);
gameOver.Quit();
Console.WriteLine("quit requested: " + quitRequested);
