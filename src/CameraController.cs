/*
 * Pans the camera with a coroutine along a rail of points that CameraTravelNodes builds, then
 * snaps it exactly onto the target. Starting a new pan stops the current one, so only one pan runs
 * at a time. The waver is stopped during a pan and restarted afterwards. startPosition is the pose
 * that ResetCam returns to; Awake records it together with rootPosition, SetRestingTransform moves
 * it, and FullReset puts it back to the root.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour {
    [SerializeField]
    private float panSpeed = 1f;
    private Vector3 startPosition;
    private Quaternion startRotation;

    [SerializeField]
    private AnimationCurve panTravelCurve;

    public static CameraController main { get; private set; }

    /// <summary>
    /// The pose captured in Awake, which FullReset restores as the resting pose.
    /// </summary>
    private Vector3 rootPosition;
    private Quaternion rootRotation;

    private CameraWaver cameraWaver;

    private Coroutine currentRoutine;

    private void Awake()
    {
        if (tag == "MainCamera")
        {
            main = this;
        }

        startPosition = rootPosition = transform.position;
        startRotation = rootRotation = transform.rotation;
        cameraWaver = GetComponent<CameraWaver>();
    }

	void Update()
    {
	}

    public void SetRestingTransform(Vector3 position, Quaternion rotation)
    {
        startPosition = position;
        startRotation = rotation;
    }

    public enum RotationBlendMode
    {
        BlendWithPath,
        BlendFromToOnly
    }

    public void PanTowards(Vector3 position, Quaternion rotation, RotationBlendMode blendMode = RotationBlendMode.BlendWithPath, float panSpeedMod = 1)
    {
        if (currentRoutine != null) StopCoroutine(currentRoutine);
        currentRoutine = StartCoroutine(PanTo(position, rotation, blendMode, panSpeedMod));
    }

    public void PanTowards(Transform target, RotationBlendMode blendMode = RotationBlendMode.BlendWithPath, float panSpeedMod = 1)
    {
        PanTowards(target.position, target.rotation, blendMode, panSpeedMod);
    }

    public void ResetCam(float factor = 1)
    {
        if (currentRoutine != null) StopCoroutine(currentRoutine);
        currentRoutine = StartCoroutine(PanTo(startPosition, startRotation, RotationBlendMode.BlendFromToOnly, factor));
    }

    public void FullReset(float factor = 1)
    {
        startPosition = rootPosition;
        startRotation = rootRotation;

        ResetCam(factor);
    }

    private IEnumerator PanTo(Vector3 destPos, Quaternion destRot, RotationBlendMode blendMode, float panSpeedMod)
    {
        cameraWaver.StopWaving();

        var sourceRot = transform.rotation;
        CameraTravelNodes railMaker = GameObject.FindObjectOfType<CameraTravelNodes>();
        // Without a rail object in the scene, the camera jumps straight to the target.
        if (railMaker == null)
        {
            Debug.LogWarning("Rail Maker missing, no smooth panning can be made!");

            transform.position = destPos;
            transform.rotation = destRot;
        }
        else
        {
            Vector3[] rail = railMaker.GetRailPoints(transform.position, destPos);

            float totLength = 0;
            Vector3 previous = rail[0];
            System.Array.ForEach(rail, (x) =>
            {
                // Sums the gaps between consecutive points, the length of the rail.
                totLength += Vector3.Distance(previous, x);
                previous = x;
            });
            // travelTime is the rail length divided by panSpeed.
            var travelTime = totLength / panSpeed;


            var delta = 0f;
            var startTime = Time.time;

            // Progress runs from 0 to 1 in travelTime / (3 * panSpeedMod) seconds; for example, a
            // rail of length 6 at panSpeed 1 and mod 1 takes 2 seconds. The curve then reshapes
            // that progress into the Bezier parameter.
            for (delta = (Time.time - startTime) * 3 * panSpeedMod / travelTime; delta < 1; delta = (Time.time - startTime) * 3 * panSpeedMod / travelTime)
            {
                var dt = panTravelCurve.Evaluate(delta);
                transform.position = Bezier(rail, dt);
                if (blendMode == RotationBlendMode.BlendFromToOnly)
                {
                    transform.rotation = Quaternion.Lerp(sourceRot, destRot, dt);
                }
                else
                {
                    // Blends from the starting rotation toward a look-at aimed one unit ahead of
                    // the destination along its forward direction, and that look-at itself blends
                    // into destRot, so the camera faces down the path early and settles into the
                    // final angle.
                    transform.rotation = Quaternion.Lerp(sourceRot, Quaternion.Lerp(Quaternion.LookRotation((destPos + destRot * Vector3.forward - transform.position).normalized), destRot, dt), dt);
                }

                yield return null;
            }

            // The loop ends before it evaluates progress 1, so these lines set the exact end pose.
            transform.position = destPos;
            transform.rotation = destRot;
        }

        cameraWaver.StartWaving();
        currentRoutine = null;
    }

    /// <summary>
    /// Evaluates a Bezier curve by de Casteljau recursion: it splits the points into the n-1 points
    /// without the last and the n-1 points without the first, then lerps their results. It needs at
    /// least two points, which every rail has (start and destination). The number of calls doubles
    /// with each extra point.
    /// </summary>
    private static Vector3 Bezier(Vector3[] points, float dt)
    {
        if (points.Length == 2)
        {
            return Vector3.Lerp(points[0], points[1], dt);
        }

        var left = new Vector3[points.Length - 1];
        var right = new Vector3[points.Length - 1];

        System.Array.ConstrainedCopy(points, 0, left, 0, left.Length);
        System.Array.ConstrainedCopy(points, 1, right, 0, right.Length);

        return Vector3.Lerp(Bezier(left, dt), Bezier(right, dt), dt);
    }
}
