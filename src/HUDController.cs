/*
 * Shows and hides HUD elements through their tweens: ShowHud plays every tween in reverse, while
 * HideHud plays them forward only when the running platform appears in platforms.
 */
using UnityEngine;

public class HUDController : MonoBehaviour {

    public RuntimePlatform[] platforms;
    public UIButtonTween[] hudsTweener;
    private void ShowHud()
    {
        foreach (UIButtonTween hud in hudsTweener)
        {
            hud.Play(false);
        }
    }

    private void HideHud()
    {
        bool hideHud = false;

        foreach (RuntimePlatform platform in platforms)
        {
            if (Application.platform == platform)
            {
                hideHud = true;
            }
        }

        if (hideHud)
        {
            foreach (UIButtonTween hud in hudsTweener)
            {
                hud.Play(true);
            }
        }
    }
}
