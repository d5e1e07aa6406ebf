/*
 * Three fresh loads. In the first, touches walk the painter to a floor point, to the easel's
 * interaction point, which opens its panel, and to the bed, which runs time at scale 25 until six
 * game hours pass. In the second, a camera pan over rail nodes takes the same time wherever the
 * room stands. In the third, a door opens to 120 degrees on its hinge, refuses a second open,
 * closes and opens again.
 */
using UnityEngine;
using Xunit;

public class WalkTests
{
    [Fact]
    public void Touches_walk_the_painter_to_the_floor_the_easel_and_the_bed_which_speeds_time_for_six_hours() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(WalkTests), nameof(Walk));

    [Fact]
    public void A_camera_pan_takes_as_long_wherever_the_room_stands() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(WalkTests), nameof(Pan));

    [Fact]
    public void A_door_opens_closes_and_opens_again() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(WalkTests), nameof(Door));

    static void Walk()
    {
        Act.Open();
        var painter = Player.Instance.PlayerController.transform;
        Act.Tap(new Vector3(2, 0, -2));
        Act.RunUntil(() => Vector3.Distance(painter.position, new Vector3(2, 0, -2)) < 0.1f);

        var easel = Object.FindObjectOfType<InteractableEasel>();
        Act.Tap(easel.transform.position + Vector3.up);
        Act.RunUntil(() => UISystem.instance.panelStates == UISystem.Panel.EASEL);
        Assert.True(Vector3.Distance(painter.position, easel.interactionPoint) < 0.1f);
        UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL).OnCloseButtonPressed();
        Act.RunUntil(() => Player.Instance.PlayerController.isIdle);

        // The tap lands 0.4 above the bed's position so it hits the bed.
        Act.Tap(Object.FindObjectOfType<InteractableBed>().transform.position + Vector3.up * 0.4f);
        Act.RunUntil(() => Time.timeScale == 25);
        // The day is read as soon as the time scale reaches 25. Once it drops back to 1, the
        // difference must be 6 hours, rounded to whole hours.
        var asleep = DayCycle.instance.today;
        Act.RunUntil(() => Time.timeScale == 1);
        Assert.Equal(6, (DayCycle.instance.today - asleep).TotalHours, 0);
        Game.AssertNoErrors();
    }

    static float PanTime(Vector3 room)
    {
        // The camera's JSON position is rewritten by string replacement. The rail and the target
        // use the same offset, so only the room's place differs between the two calls.
        var camera = Game.Build(Act.Camera.Replace("'position': [0, 12, 0]", "'position': [" + room.x + ", 12, " + room.z + "]"));
        var rail = Game.Build("{ 'name': 'Rail', 'position': [" + room.x + ", 0, " + room.z + "], 'components': [ { 'type': 'CameraTravelNodes' } ], " +
            "'children': [ { 'name': 'A', 'position': [2, 10, 2] }, { 'name': 'B', 'position': [4, 6, 4] } ] }");
        var target = new GameObject("Target").transform;
        target.position = room + new Vector3(5, 3, 5);
        EngineLoop.Frame(1f / 30f);
        camera.GetComponent<CameraController>().PanTowards(target);
        float start = Time.time;
        // The pan must end exactly on the target's position, because the check is exact equality.
        Act.RunUntil(() => camera.transform.position == target.position);
        // The camera and rail are destroyed, and a frame passes, so the second room does not find
        // the first one's objects.
        Object.Destroy(camera);
        Object.Destroy(rail);
        EngineLoop.Frame(1f / 30f);
        return Time.time - start;
    }

    static void Pan()
    {
        Game.Boot();
        // Both pan times must agree to two decimal places.
        Assert.Equal(PanTime(Vector3.zero), PanTime(new Vector3(40, 0, -30)), 2);
    }

    static void Door()
    {
        Game.Boot();
        var door = Game.Build(@"{ 'name': 'Door', 'components': [ { 'type': 'Door', 'doorHinge': '@Hinge', 'openCurve': [[0, 0], [1, 1]], 'closeCurve': [[0, 0], [1, 1]] } ],
            'children': [ { 'name': 'Hinge' } ] }").GetComponent<Door>();
        EngineLoop.Frame(1f / 30f);
        // Open returns true when it starts and false on a second call while the door is open.
        Assert.True(door.Open());
        Assert.False(door.Open());
        EngineLoop.Run(1.5f);
        // After 1.5 s on the linear curves, the hinge stands at 120 degrees. After closing it is
        // back at 0.
        Assert.Equal(120f, door.transform.Find("Hinge").localEulerAngles.y, 1);
        Assert.True(door.Close());
        EngineLoop.Run(1.5f);
        Assert.Equal(0f, door.transform.Find("Hinge").localEulerAngles.y, 1);
        Assert.True(door.Open());
    }
}
