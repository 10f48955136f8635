/*
 * Watches the screen size and device orientation and reports changes through two static events
 * that any listener can subscribe to. Start launches a coroutine that first either enables
 * autorotation or pins the screen to the current device orientation, depending on the rotate
 * setting in MySoundManager. It then polls every CheckDelay seconds. All state is static and
 * shared by every instance, and the static orientation is also read by the card scaling code in
 * GameController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using MyClasses;

public class DeviceChange : MonoBehaviour {

    public static event Action<Vector2> OnResolutionChange;
    public static event Action<DeviceOrientation> OnOrientationChange;

    /// <summary>
    /// Polling interval in seconds; it is read on each pass, so a new value takes effect at the
    /// next wait.
    /// </summary>
    public static float CheckDelay = 0.2f;
    private static Vector2 resolution;
    /// <summary>
    /// Holds the last orientation seen or set, and is updated even when no event is raised, because
    /// other code reads it directly.
    /// </summary>
    public static DeviceOrientation orientation;
    public static DeviceOrientation OldOrientation;
    /// <summary>
    /// Shared by every instance; once OnDestroy clears it, the polling loop ends at its next pass.
    /// </summary>
    private static bool isAlive = true;


    // Use this for initialization
    void Start() {
        StartCoroutine(CheckForChange());
    }

    /// <summary>
    /// Always stores the orientation, but raises the event only while rotation is enabled;
    /// DoOrientationChangeManually below skips that check.
    /// </summary>
    public static void DoOrientationChange(DeviceOrientation orientation) {
        DeviceChange.orientation = orientation;
        if (MySoundManager.Instance.IsEnableRotate && OnOrientationChange != null) {
            OnOrientationChange(orientation);
        }
    }
    public static void DoOrientationChangeManually(DeviceOrientation orientation) {
        DeviceChange.orientation = orientation;
        if (OnOrientationChange != null) {
            OnOrientationChange(orientation);
        }
    }
    IEnumerator CheckForChange() {
        Debug.Log("CheckForChange");
        // Baseline values, so the first pass of the loop reports only real changes and not the
        // startup state.
        resolution = new Vector2(Screen.width, Screen.height);
        orientation = Input.deviceOrientation;
        if (MySoundManager.Instance.IsEnableRotate) {
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
        } else {

            // With rotation off, every autorotate flag is cleared and the screen is pinned to the
            // device's current orientation; FaceUp, FaceDown and Unknown have no screen
            // equivalent, so they fall to AutoRotation.
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;

            switch (Input.deviceOrientation) {
                case DeviceOrientation.LandscapeRight:
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                    break;
                case DeviceOrientation.LandscapeLeft:
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                    break;
                case DeviceOrientation.Portrait:
                    Screen.orientation = ScreenOrientation.Portrait;
                    break;
                case DeviceOrientation.PortraitUpsideDown:
                    Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                    break;
                default:

                    Screen.orientation = ScreenOrientation.AutoRotation;
                    break;
            }
        }

        while (isAlive) {
            Debug.Log("CheckForChange");
            // While rotation is disabled, nothing is checked or raised, but the coroutine still
            // wakes every CheckDelay.
            if (MySoundManager.Instance.IsEnableRotate) {
                // Check for a resolution change
                if (resolution.x != Screen.width || resolution.y != Screen.height) {
                    // For example, a 1080x1920 screen turning to 1920x1080 is stored and raised
                    // once, and the next pass sees no difference.
                    resolution = new Vector2(Screen.width, Screen.height);
                    if (OnResolutionChange != null) {
                        OnResolutionChange(resolution);
                    }
                }


                // Check for an Orientation Change
                switch (Input.deviceOrientation) {
                    // Flat or unknown readings leave the stored orientation alone, so a device
                    // laid on a table keeps its last upright or landscape value.
                    case DeviceOrientation.Unknown:            // Ignore
                    case DeviceOrientation.FaceUp:            // Ignore
                    case DeviceOrientation.FaceDown:           // Ignore
                    default:
                        break;
                    case DeviceOrientation.Portrait:
                    case DeviceOrientation.PortraitUpsideDown:
                    case DeviceOrientation.LandscapeLeft:
                    case DeviceOrientation.LandscapeRight:

                        // Fires only on a change between the four real orientations, such as
                        // Portrait to LandscapeLeft, and not on every pass.
                        if (orientation != Input.deviceOrientation) {
                            orientation = Input.deviceOrientation;
                            if (OnOrientationChange != null) {
                                OnOrientationChange(orientation);
                            }
                        }
                        break;
                }
            }
            yield return new WaitForSeconds(CheckDelay);
        }
    }

    void OnDestroy() {
        isAlive = false;
    }


}
