/*
 * Builds the scene objects that the game tests share and drives the engine one frame at a time.
 * Open boots the game and loads an act scene. It then builds the camera, the act objects and the
 * painter through Game.Build, and runs three seconds. Tap and Stroke press and release the test
 * Input with one frame per step, and ScreenOf turns world points into the screen pixels those
 * touches need. RunUntil steps 1/30 s frames until a condition holds, and Find picks a component
 * by its name or by "Parent/Name".
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The objects an act scene holds, as the scene would set them: the act's managers, the easel, two
/// frames, the register, the bed, the walk-in path, the painter and the camera looking straight down.
/// </summary>
public static class Act
{
    /// <summary>
    /// A string starting with '@' names another object of the description, such as the Stand child
    /// declared beside it. Rent 100 is a cost and Wine -20 a refund; EconomyTests.Flush shows such
    /// amounts booked as -50 and +20.
    /// </summary>
    public const string Objects = @"{ 'name': 'Act',
      'components': [ { 'type': 'ActManager' },
        { 'type': 'AgentSpawner', 'agentSpawnLocation': '@Spawn', 'playerExpenses': [ { 'name': 'Rent', 'amount': 100 }, { 'name': 'Wine', 'amount': -20 } ] },
        { 'type': 'BasicProgressionTracker', 'loseSceneName': 'ActLoseBroke', 'faction1': 'Punk', 'faction2': 'Mats', 'agentName': 'Narcisse', 'fameForProgression': 0.6 },
        { 'type': 'PaintingSlotIndexer', 'containers': [ '@Frame1/Painting', '@Frame2/Painting' ] } ],
      'children': [
        { 'name': 'NavPath', 'components': [ { 'type': 'NavPath', 'path': [ '@Door', '@Inside' ] } ],
          'children': [ { 'name': 'Door', 'position': [0, 0, -6.5] }, { 'name': 'Inside', 'position': [0, 0, -4] } ] },
        { 'name': 'Exit', 'tag': 'Exit', 'position': [0, 0, -6.5], 'components': [ { 'type': 'Exit' } ] },
        { 'name': 'Spawn', 'position': [0, 0, -8] },
        { 'name': 'Floor', 'layer': 'Walkable', 'position': [0, -0.5, 0], 'components': [ { 'type': 'BoxCollider', 'size': [20, 1, 14] } ] },
        { 'name': 'Easel', 'layer': 'Interactable', 'position': [-3, 0, 2],
          'components': [ { 'type': 'InteractableEasel', 'interactionTransform': '@Stand', 'camPlacementPoint': '@Stand', 'camLookPoint': '@Stand' },
            { 'type': 'BoxCollider', 'center': [0, 1, 0], 'size': [1, 2, 1] } ],
          'children': [ { 'name': 'Stand', 'position': [0, 0, -1] } ] },
        { 'name': 'Frame1', 'position': [2, 0, 4], 'children': [ { 'name': 'Painting', 'layer': 'Interactable',
          'components': [ { 'type': 'InteractablePainting', 'cameraViewPoint': '@View', 'interactionTransform': '@Stand' }, { 'type': 'BoxCollider', 'center': [0, 1.5, 0] } ],
          'children': [ { 'name': 'View', 'position': [0, 1.5, -2] }, { 'name': 'Stand', 'position': [0, 0, -1] } ] } ] },
        { 'name': 'Frame2', 'position': [5, 0, 4], 'children': [ { 'name': 'Painting', 'layer': 'Interactable',
          'components': [ { 'type': 'InteractablePainting', 'cameraViewPoint': '@View', 'interactionTransform': '@Stand' }, { 'type': 'BoxCollider', 'center': [0, 1.5, 0] } ],
          'children': [ { 'name': 'View', 'position': [0, 1.5, -2] }, { 'name': 'Stand', 'position': [0, 0, -1] } ] } ] },
        { 'name': 'Register', 'layer': 'Interactable', 'position': [4, 0, -2],
          'components': [ { 'type': 'InteractableRegister', 'interactionTransform': '@Stand' }, { 'type': 'BoxCollider', 'center': [0, 0.5, 0] } ],
          'children': [ { 'name': 'Stand', 'position': [0, 0, -1] }, { 'name': 'Till', 'components': [ { 'type': 'RegisterTrigger' } ] } ] },
        { 'name': 'Bed', 'layer': 'Interactable', 'position': [-6, 0, -3], 'components': [ { 'type': 'InteractableBed' } ] } ] }";

    public const string Painter = @"{ 'name': 'Painter', 'tag': 'Player',
      'components': [ { 'type': 'NavMeshAgent', 'speed': 3 }, { 'type': 'MainCharacterController' }, { 'type': 'NavMeshObstacle', 'enabled': false } ],
      'children': [ { 'name': 'Model', 'components': [ { 'type': 'Animator' } ] } ] }";

    /// <summary>
    /// The camera sits twelve units up and is turned 90° about x, so it looks straight down and the
    /// world origin lands at the screen centre in ScreenOf. The panTravelCurve runs linearly from
    /// (0,0) to (1,1).
    /// </summary>
    public const string Camera = @"{ 'name': 'Main Camera', 'tag': 'MainCamera', 'position': [0, 12, 0], 'rotation': [90, 0, 0],
      'components': [ { 'type': 'Camera' }, { 'type': 'CameraController', 'panTravelCurve': [[0, 0], [1, 1]] }, { 'type': 'CameraWaver' } ] }";

    /// <summary>The main scene's objects: its camera, and the 3D menu with the camera that shows it.</summary>
    public static void BuildMain()
    {
        Game.Build(Camera);
        Game.Build("{ 'name': '3DMainMenu', 'components': [ { 'type': 'Canvas' }, { 'type': 'GraphicRaycaster' } ] }");
        // The UI camera's culling mask holds only the "3D UI" layer.
        Game.Build("{ 'name': 'UI Camera', 'components': [ { 'type': 'Camera' } ] }").GetComponent<UnityEngine.Camera>().cullingMask = LayerMask.GetMask("3D UI");
    }

    /// <summary>Boots, opens the act scene and builds its objects, then runs until the painter may move.</summary>
    public static void Open(string sceneName = "Act1.1")
    {
        Game.Boot();
        // LoadScene takes effect on the next frame, so one frame runs first and Build then adds
        // its objects to the new scene, not the old one.
        SceneManager.LoadScene(sceneName);
        EngineLoop.Frame(1f / 30f);
        Build();
        EngineLoop.Run(3f);
    }

    /// <summary>
    /// Builds the camera, the act objects and the painter, in that order, into the active scene.
    /// Open calls it after the load, and EndlessTests builds the same three by hand with the
    /// spawner swapped.
    /// </summary>
    public static void Build()
    {
        Game.Build(Camera);
        Game.Build(Objects);
        Game.Build(Painter);
    }

    /// <summary>Where a point of the world shows on the screen, through the main camera.</summary>
    public static Vector2 ScreenOf(Vector3 world)
    {
        var cam = UnityEngine.Camera.main;
        // Moves the point into camera space: it subtracts the camera position, then undoes the
        // camera rotation, so z becomes depth along the view. Example: for the camera at (0,12,0)
        // turned 90° about x, the origin gives the offset (0,-12,0) and p = (0,0,12).
        Vector3 p = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
        // This is the tangent of half the vertical field of view, computed as sin over cos; at
        // depth z the view spans ±z·tan vertically.
        float tan = Mathf.Sin(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float aspect = Screen.width / (float)Screen.height;
        // The perspective divide maps p to [-1,1] on each axis, with x also divided by aspect
        // because the field of view is vertical, then scales to pixels. p = (0,0,12) gives
        // (width/2, height/2). z must be positive, since a point at or behind the camera plane
        // divides by zero or flips sign.
        return new Vector2((p.x / p.z / (tan * aspect) + 1) * Screen.width / 2, (p.y / p.z / tan + 1) * Screen.height / 2);
    }

    /// <summary>A finger taps the screen where the world point shows.</summary>
    public static void Tap(Vector3 world)
    {
        // The touch is held for one frame, and the release then gets a frame of its own, so the
        // game sees both the press and the lift.
        Input.TouchAt(ScreenOf(world));
        EngineLoop.Frame(1f / 30f);
        Input.Release();
        EngineLoop.Frame(1f / 30f);
    }

    /// <summary>A finger drags across the screen through the points, one frame each.</summary>
    public static void Stroke(params Vector2[] points)
    {
        foreach (var p in points)
        {
            // Each point is held for one frame, so n points give n frames of drag followed by one
            // release frame.
            Input.TouchAt(p);
            EngineLoop.Frame(1f / 30f);
        }
        Input.Release();
        EngineLoop.Frame(1f / 30f);
    }

    /// <summary>Runs frames until the condition holds, failing after the given game seconds.</summary>
    public static void RunUntil(Func<bool> condition, float seconds = 30f)
    {
        // The condition is checked before each frame, so a condition already true returns at once
        // without stepping. t counts game time in 1/30 s steps, so the default 30 s allows about
        // 900 frames.
        for (float t = 0; !condition(); t += 1f / 30f)
        {
            // The timeout message ends with the last 40 logged messages, or all of them if fewer
            // were logged.
            if (t > seconds) throw new TimeoutException("Condition not met in " + seconds + " s. Log:\n"
                + string.Join("\n", UnityEngine.Debug.Messages.Skip(Math.Max(0, UnityEngine.Debug.Messages.Count - 40)).Select(m => m.type + " " + m.message)));
            EngineLoop.Frame(1f / 30f);
        }
    }

    /// <summary>
    /// Matches either the object's own name or "Parent/Name", so "Frame1/Painting" picks the
    /// Painting under Frame1 out of two objects both named Painting. First throws if nothing
    /// matches.
    /// </summary>
    public static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name || c.transform.parent != null && c.transform.parent.name + "/" + c.name == name);
}
