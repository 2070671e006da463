/*
 * Base for HUD screens that hide while the player holds a tap on the gameplay camera and reappear
 * on release. InitInfos hooks the two abstract methods to that camera's CameraMovement events and
 * OnDestroy unhooks them; if no gameplay camera is found at either point, that step does nothing.
 */
using UnityEngine;
using BelmeZa;
using BelmeZa.Console;
using com.garrarel.coltexpress;

public abstract class AbstractHUDScreen : UIScreen
{
    public override void InitInfos(object aInfos)
    {
        base.InitInfos(aInfos);

        Camera camera = CameraUtils.GetCamera(ECameraCategoryType.Gameplay);
        if (camera != null)
        {
            CameraMovement cameraMovement = camera.GetComponent<CameraMovement>();

            cameraMovement.OnTapHoldStart += HideHudScreen;
            cameraMovement.OnTapHoldEnd += ShowHudScreen;
        }
    }

    public virtual void OnDestroy()
    {
        Camera camera = CameraUtils.GetCamera(ECameraCategoryType.Gameplay);
        if (camera != null)
        {
            CameraMovement cameraMovement = camera.GetComponent<CameraMovement>();

            cameraMovement.OnTapHoldStart -= HideHudScreen;
            cameraMovement.OnTapHoldEnd -= ShowHudScreen;
        }
    }

    protected abstract void HideHudScreen();
    protected abstract void ShowHudScreen();
}
