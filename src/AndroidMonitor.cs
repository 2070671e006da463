/*
 * Polls Android's system auto-rotate setting through JNI and applies it to Unity's screen
 * orientation. Awake caches the Java handles and the argument array, so Update makes one static
 * call per frame.
 */
using UnityEngine;

public class AndroidMonitor : MonoBehaviour
{
    private AndroidJavaClass    jcUnityPlayer;
    private AndroidJavaClass    jcSystem;

    private AndroidJavaObject   joCurrentActivity;
    private AndroidJavaObject   joContentResolver;
    private AndroidJavaObject   joACCELEROMETER_ROTATION;
    private object[]            getIntParams;

    const int FRAME_COUNT = 30;
    private int frame;

    void Awake()
    {

        jcUnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
        jcSystem = new AndroidJavaClass("android/provider/Settings$System");

        joCurrentActivity    = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        joContentResolver    = joCurrentActivity.Call<AndroidJavaObject>("getContentResolver");
        joACCELEROMETER_ROTATION = jcSystem.GetStatic<AndroidJavaObject>("ACCELEROMETER_ROTATION");

        getIntParams = new AndroidJavaObject[] { joContentResolver, joACCELEROMETER_ROTATION };
        frame = 0;
    }

    void Update()
    {
        // The counter runs 0, 1, ..., 29 and then wraps: 29 becomes 30 and the modulo turns it
        // into 0. A 0 is never reduced, because it has just become 1.
        if (frame++ != 0)
        {
            frame %= FRAME_COUNT;
        }

        // Android stores 1 for this setting when auto-rotate is on; any other value takes the else
        // branch.
        int isAutoRotate = jcSystem.CallStatic<int>("getInt", getIntParams);
        if (isAutoRotate == 1)
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
        else
        {
            Screen.orientation = Screen.orientation;
        }
    }
}
