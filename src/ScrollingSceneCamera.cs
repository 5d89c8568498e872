/*
 * Pans an orthographic camera by mouse drag and arrow keys, with inertia after release, inside two
 * rectangles. The soft bounds may be overshot into a bleed area; the maximum bounds can't be left.
 * Each LateUpdate recomputes the view edges, applies keyboard, mouse and inertia movement, then
 * stops or damps inertia at the boundaries. Next it pulls a released camera back toward the soft
 * bounds or resists outward dragging, and last it clamps to the maximum bounds. ScrollTo runs a
 * timed coroutine that blocks mouse and keyboard input while it moves the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollingSceneCamera : MonoBehaviour {
    public bool MouseInputEnabled { get; set; } = true;
    public bool KeyboardInputEnabled { get; set; } = true;

    private Camera cam;
    /// <summary>
    /// X pairs are (min, max), but Y pairs are stored (top, bottom): every Y test and clamp here
    /// treats index 0 as the upper edge.
    /// </summary>
    public Vector2 worldBoundsX;
    public Vector2 worldBoundsY;
    /// <summary>
    /// Hard limits. A side where these equal the soft bound has no bleed area.
    /// </summary>
    public Vector2 worldMaximumBoundsX;
    public Vector2 worldMaximumBoundsY;

    /// <summary>
    /// Last frame's drag delta in world units.
    /// </summary>
    private Vector3 dragMovement = Vector3.zero;
    private Vector3 lastDragPoint = Vector3.zero;
    /// <summary>
    /// Velocity applied each frame while its magnitude exceeds 0.01. inertiaBuildUp is its smoothed
    /// value during a drag and is copied in on release.
    /// </summary>
    private Vector3 inertia = Vector3.zero;
    private Vector3 inertiaBuildUp = Vector3.zero;

    private float leftEdge, rightEdge, topEdge, bottomEdge;

    public bool debugDrawBounds = true;
    public bool ignoreZ = true;
    /// <summary>
    /// True on a side where the soft and maximum bounds coincide; recomputed every frame.
    /// </summary>
    private bool bleedLeftEmpty, bleedRightEmpty, bleedTopEmpty, bleedBottomEmpty;
    /// <summary>
    /// True only for a press that hit nothing in the event system, so presses on cards or UI don't
    /// pan.
    /// </summary>
    private bool initialClickSuccess;
    public enum ScrollType { Smooth, Linear, EaseOut };
    [Range(0f, 1f)]
    public float innerInertiaDeceleration = 0.925f;
    [Range(0f, 1f)]
    public float outerInertiaFriction = 0.75f;
    /// <summary>
    /// Fraction of the remaining gap closed per frame; an overshoot of 2 becomes 1.5, then 1.125.
    /// </summary>
    public float bleedAreaLerpInwardFactor = 0.25f;
    /// <summary>
    /// Extra inertia factor per frame while the view touches or passes the soft bounds.
    /// </summary>
    public float bleedAreaInertiaDeceleration = 0.5f;
    [HideInInspector]
    public bool ScrollingToAnimationActive;
    private Coroutine scrollCoroutine;

	// Use this for initialization
	void Awake () {
        cam = GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void LateUpdate () {
        // orthographicSize is half the view height, so the full height is twice it and the width
        // follows from the aspect ratio.
        float cameraOrthoHeight = cam.orthographicSize * 2;
        float cameraOrthoWidth = cam.aspect * cameraOrthoHeight;

        leftEdge = transform.position.x - cameraOrthoWidth / 2;
        rightEdge = transform.position.x + cameraOrthoWidth / 2;
        topEdge = transform.position.y + cam.orthographicSize;
        bottomEdge = transform.position.y - cam.orthographicSize;

        bleedLeftEmpty = Mathf.Approximately(worldBoundsX[0], worldMaximumBoundsX[0]);
        bleedRightEmpty = Mathf.Approximately(worldBoundsX[1], worldMaximumBoundsX[1]);
        bleedTopEmpty = Mathf.Approximately(worldBoundsY[0], worldMaximumBoundsY[0]);
        bleedBottomEmpty = Mathf.Approximately(worldBoundsY[1], worldMaximumBoundsY[1]);

        // Centre of the soft bounds, used to tell outward drags from inward ones.
        Vector3 realCenter = new Vector3((worldBoundsX[0] + worldBoundsX[1]) / 2, (worldBoundsY[0] + worldBoundsY[1]) / 2, 0);

        KeyboardInput();
        MouseInput(cameraOrthoHeight, cameraOrthoWidth);
        ApplyInertia();

        // Runs after this frame's movement, so inertia that reached the hard limits is zeroed
        // rather than pushing against the clamp on later frames.
        CollideWithMaximumBoundary();

        Vector3 softBoundedPosition = transform.position;
        softBoundedPosition.x = GetBoundedCameraPositionX(cameraOrthoWidth, worldBoundsX[0], worldBoundsX[1]);
        softBoundedPosition.y = GetBoundedCameraPositionY(cameraOrthoHeight, worldBoundsY[0], worldBoundsY[1]);

        // With the button up this branch also covers keyboard moves, which get pulled back the
        // same way.
        if (Input.GetMouseButton(0) == false) {
            SlowDownInertiaInBleedArea();

            // The pull-back waits until inertia has almost died out, so a fling slows in the bleed
            // area first.
            if ((leftEdge < worldBoundsX[0] || rightEdge > worldBoundsX[1] 
                                            || topEdge > worldBoundsY[0] || bottomEdge < worldBoundsY[1])
                                               && inertia.magnitude < 0.01f) {
                transform.position = Vector3.Lerp(transform.position, softBoundedPosition, bleedAreaLerpInwardFactor);
            }
        }
        else {
            if ((leftEdge < worldBoundsX[0] || rightEdge > worldBoundsX[1]
                                            || topEdge > worldBoundsY[0] || bottomEdge < worldBoundsY[1])) {
                // The sign term is 1 when the recent drag points away from the soft centre and 0
                // when it points toward it, so only outward drags are resisted. With friction
                // 0.75, a build-up of 2 units outward takes back 1.5.
                transform.position -= (inertiaBuildUp * outerInertiaFriction 
                                        * Mathf.Max(0f, Mathf.Sign(Vector3.Dot(inertiaBuildUp, transform.position - realCenter))));
            }
        }

        Vector3 result = transform.position;
        // This hard clamp comes after every other step in this method, so input, inertia and
        // pull-back all end inside the maximum bounds.
        result.x = GetBoundedCameraPositionX(cameraOrthoWidth, worldMaximumBoundsX[0], worldMaximumBoundsX[1]);
        result.y = GetBoundedCameraPositionY(cameraOrthoHeight, worldMaximumBoundsY[0], worldMaximumBoundsY[1]);
        transform.position = result;
        if (debugDrawBounds) {
            this.DrawDebugBoundaries();
        }
    }

    private void ApplyInertia() {
        // Below the threshold the inertia is zeroed so tiny residual drift stops.
        if (inertia.magnitude > 0.01f) {
            transform.position += inertia;
            inertia *= innerInertiaDeceleration;
        }
        else {
            inertia = Vector3.zero;
        }
    }

    public void MouseInput(float cameraOrthoHeight, float cameraOrthoWidth) {
        if (MouseInputEnabled == false || ScrollingToAnimationActive == true) {
            return;
        }

        // The press is raycast through the event system with a fresh PointerEventData. Any hit
        // means the press belongs to something else, and the camera doesn't pan.
        if (Input.GetMouseButtonDown(0)) {
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = Input.mousePosition;
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(ped, raycastResults);
            if (raycastResults.Count > 0) {
                initialClickSuccess = false;
            }
            else {
                initialClickSuccess = true;
            }
            if (initialClickSuccess == true) {
                // Stored as a fraction of the screen so the delta can be scaled by the view size.
                lastDragPoint = Input.mousePosition;
                lastDragPoint.x /= Screen.width;
                lastDragPoint.y /= Screen.height;
                inertia = Vector3.zero;
            }
        }
        if (Input.GetMouseButton(0) && initialClickSuccess == true) {
            var dragPoint = Input.mousePosition;
            dragPoint.x /= Screen.width;
            dragPoint.y /= Screen.height;
            // Old minus new, so the content follows the pointer. For example, a 100-pixel move
            // right on a 1000-pixel-wide screen with a view width of 20 moves the camera -2 in x.
            dragMovement = lastDragPoint - dragPoint;
            dragMovement.x *= cameraOrthoWidth;
            dragMovement.y *= cameraOrthoHeight;
            transform.position += dragMovement;
            // Moves 75% toward the latest delta each frame, smoothing jittery frames before they
            // become inertia.
            inertiaBuildUp = Vector3.Lerp(inertiaBuildUp, dragMovement, 0.75f);
            lastDragPoint = Input.mousePosition;
            lastDragPoint.x /= Screen.width;
            lastDragPoint.y /= Screen.height;
        }
        if (Input.GetMouseButtonUp (0) && initialClickSuccess == true) {
            // The fling starts from the smoothed drag velocity.
            inertia = inertiaBuildUp;
            inertiaBuildUp = Vector3.zero;
            initialClickSuccess = false;
        }
    }

    public void KeyboardInput() {
        if (KeyboardInputEnabled == false || ScrollingToAnimationActive == true) {
            return;
        }

        Vector3 axis = Vector3.zero;
        if (Input.GetKey(KeyCode.LeftArrow)) {
            // If both keys of an axis are held, the later check wins (right over left, up over
            // down).
            axis.x = -1f;
        }
        if (Input.GetKey(KeyCode.RightArrow)) {
            axis.x = 1f;
        }
        if (Input.GetKey(KeyCode.DownArrow)) {
            axis.y = -1f;
        }
        if (Input.GetKey(KeyCode.UpArrow)) {
            axis.y = 1f;
        }
        // Moves 10 world units per second.
        transform.position += axis * Time.deltaTime * 10;
        if (axis != Vector3.zero) {
            // cancel the inertia when moving via keyboard
            inertia *= 0;
        }
    }

    public void ScrollTo(Vector3 position, float timeInSeconds = 0.5f, ScrollType scrollType = ScrollType.Smooth) {
        // The running scroll is stopped by its handle, so only the new one moves the camera.
        if (scrollCoroutine != null) {
            StopCoroutine(scrollCoroutine);
        }
        // Smooth leaves the curve null, which makes scrollToOverTime use a per-axis smooth step.
        // EaseOut starts with slope 3 and ends flat.
        AnimationCurve curve;
        switch (scrollType) {
            case ScrollType.Linear:
                curve = AnimationCurve.Linear(0, 0, 1, 1);
                break;
            case ScrollType.EaseOut:
                curve = new AnimationCurve();
                curve.AddKey(new Keyframe(0, 0, 0, 3));
                curve.AddKey(new Keyframe(1, 1, 0, 0));
                break;
            default:
                curve = null;
                break;
        }
        scrollCoroutine = StartCoroutine(scrollToOverTime(position, timeInSeconds, curve));
    }

    public void ScrollToUsingAnimationCurve(Vector3 position, float timeInSeconds = 0.5f, AnimationCurve scrollCurve = null) {
        if (scrollCoroutine != null) {
            StopCoroutine(scrollCoroutine);
        }
        scrollCoroutine = StartCoroutine(scrollToOverTime(position, timeInSeconds, scrollCurve));
    }

    IEnumerator scrollToOverTime(Vector3 position, float timeInSeconds, AnimationCurve scrollCurve = null) {
        // Blocks mouse and keyboard input until the scroll ends; inertia and the bound clamps in
        // LateUpdate still run.
        ScrollingToAnimationActive = true;
        Vector3 startPos = transform.position;
        if (ignoreZ) {
            position.z = startPos.z;
        }
        float elapsed = 0;
        // A duration of 0 or less skips the loop and snaps straight to the target.
        while (elapsed < timeInSeconds) {
            elapsed += Time.deltaTime;
            // t passes 1 on the last frame. LerpUnclamped lets curve values outside 0..1
            // overshoot, and the final assignment snaps to the exact target.
            float t = elapsed / timeInSeconds;
            if (scrollCurve != null) {
                float v = scrollCurve.Evaluate(t);
                transform.position = Vector3.LerpUnclamped(startPos, position, v);
            }
            else {
                transform.position = smoothStepLerp(startPos, position, t);
            }
            yield return new WaitForEndOfFrame();
        }
        transform.position = position;
        ScrollingToAnimationActive = false;
    }

    Vector3 smoothStepLerp(Vector3 a, Vector3 b, float t) {
        // Mathf.SmoothStep clamps t to 0..1, so an overshooting last t still lands on b.
        return new Vector3(Mathf.SmoothStep(a.x, b.x, t), Mathf.SmoothStep(a.y, b.y, t), Mathf.SmoothStep(a.z, b.z, t));
    }

    /// <summary>
    /// By default any inertia is cancelled, so the nudge isn't followed by leftover drift.
    /// </summary>
    public void MoveCameraBy(Vector3 deltaMovement, bool cancelInertia = true) {
        if (ignoreZ) {
            deltaMovement.z = 0;
        }
        transform.position += deltaMovement;
        if (cancelInertia) {
            inertia *= 0;
        }
    }

    void SlowDownInertiaInBleedArea() {
        // When top and bottom have no bleed, only the horizontal edges are tested; when left and
        // right have none, only the vertical ones. Otherwise any edge at or past the soft bounds
        // multiplies both inertia axes by the factor each frame, halving them with the default
        // 0.5.
        if (bleedTopEmpty && bleedBottomEmpty) {
            if (leftEdge <= worldBoundsX[0] || rightEdge >= worldBoundsX[1]) {
                inertia.x *= bleedAreaInertiaDeceleration;
                inertia.y *= bleedAreaInertiaDeceleration;
                return;
            }
        }
        else if (bleedLeftEmpty && bleedRightEmpty) {
            if (topEdge >= worldBoundsY[0] || bottomEdge <= worldBoundsY[1]) {
                inertia.x *= bleedAreaInertiaDeceleration;
                inertia.y *= bleedAreaInertiaDeceleration;
                return;
            }
        }
        else if (leftEdge <= worldBoundsX[0] || rightEdge >= worldBoundsX[1]
                                        || topEdge >= worldBoundsY[0] || bottomEdge <= worldBoundsY[1]) {
            inertia.x *= bleedAreaInertiaDeceleration;
            inertia.y *= bleedAreaInertiaDeceleration;
            return;
        }
    }

    void CollideWithMaximumBoundary() {
        // Uses the same side selection as the soft test, but against the maximum bounds, and
        // zeroes both inertia axes instead of damping them.
        if (bleedTopEmpty && bleedBottomEmpty) {
            if (leftEdge <= worldMaximumBoundsX[0] || rightEdge >= worldMaximumBoundsX[1]) {
                inertia.x = 0;
                inertia.y = 0;
                return;
            }
        }
        else if (bleedLeftEmpty && bleedRightEmpty) {
            if (topEdge >= worldMaximumBoundsY[0] || bottomEdge <= worldMaximumBoundsY[1]) {
                inertia.x = 0;
                inertia.y = 0;
                return;
            }
        }
        else if (leftEdge <= worldMaximumBoundsX[0] || rightEdge >= worldMaximumBoundsX[1]
                                                || topEdge >= worldMaximumBoundsY[0] || bottomEdge <= worldMaximumBoundsY[1]) {
            inertia.x = 0;
            inertia.y = 0;
            return;
        }
    }

    void DrawDebugBoundaries() {
        // Draws the soft bounds in green and the maximum bounds in red, at z 0, for one frame per
        // call.
        Debug.DrawLine(new Vector3(worldBoundsX[0], worldBoundsY[0], 0), new Vector3(worldBoundsX[0], worldBoundsY[1], 0), Color.green);
        Debug.DrawLine(new Vector3(worldBoundsX[1], worldBoundsY[0], 0), new Vector3(worldBoundsX[1], worldBoundsY[1], 0), Color.green);
        Debug.DrawLine(new Vector3(worldBoundsX[0], worldBoundsY[0], 0), new Vector3(worldBoundsX[1], worldBoundsY[0], 0), Color.green);
        Debug.DrawLine(new Vector3(worldBoundsX[0], worldBoundsY[1], 0), new Vector3(worldBoundsX[1], worldBoundsY[1], 0), Color.green);

        Debug.DrawLine(new Vector3(worldMaximumBoundsX[0], worldMaximumBoundsY[0], 0), new Vector3(worldMaximumBoundsX[0], worldMaximumBoundsY[1], 0), Color.red);
        Debug.DrawLine(new Vector3(worldMaximumBoundsX[1], worldMaximumBoundsY[0], 0), new Vector3(worldMaximumBoundsX[1], worldMaximumBoundsY[1], 0), Color.red);
        Debug.DrawLine(new Vector3(worldMaximumBoundsX[0], worldMaximumBoundsY[0], 0), new Vector3(worldMaximumBoundsX[1], worldMaximumBoundsY[0], 0), Color.red);
        Debug.DrawLine(new Vector3(worldMaximumBoundsX[0], worldMaximumBoundsY[1], 0), new Vector3(worldMaximumBoundsX[1], worldMaximumBoundsY[1], 0), Color.red);
    }

    private float GetBoundedCameraPositionX(float cameraOrthoWidth, float worldXMin, float worldXMax) {
        Vector3 camPos = transform.position;
        float offsetScreenWidthWithinWorldBounds = cameraOrthoWidth / 2;
        // A view wider than the span is centred; otherwise the camera moves just far enough to
        // keep both edges inside. For example, with bounds 0..30 and width 20, x 5 becomes 10, x
        // 25 becomes 20, and x 12 stays.
        if (cameraOrthoWidth > Mathf.Abs(worldXMax - worldXMin)) { // view is bigger than world
            return (worldXMin + worldXMax) / 2;
        }
        else if (camPos.x - offsetScreenWidthWithinWorldBounds < worldXMin) {
            return worldXMin + offsetScreenWidthWithinWorldBounds;
        }
        else if (camPos.x + offsetScreenWidthWithinWorldBounds > worldXMax) {
            return worldXMax - offsetScreenWidthWithinWorldBounds;
        }
        return camPos.x;
    }

    private float GetBoundedCameraPositionY(float cameraOrthoHeight, float worldYMin, float worldYMax) {
        Vector3 camPos = transform.position;
        float offsetScreenHeightWithinWorldBounds = cam.orthographicSize;
        // Mirrors X with the top bound first: the view's top must stay below worldYMin and its
        // bottom above worldYMax.
        if (cameraOrthoHeight > Mathf.Abs(worldYMax - worldYMin)) { // view is bigger than world
            return (worldYMin + worldYMax) / 2;
        }
        else if (camPos.y + offsetScreenHeightWithinWorldBounds > worldYMin) {
            return worldYMin - offsetScreenHeightWithinWorldBounds;
        }
        else if (camPos.y - offsetScreenHeightWithinWorldBounds < worldYMax) {
            return worldYMax + offsetScreenHeightWithinWorldBounds;
        }
        return camPos.y;
    }
}
