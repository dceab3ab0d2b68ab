/*
 * A click, ignored while buttons are locked, stops the slot controller's reels while they are
 * playing and otherwise starts a spin.
 */
using UnityEngine;

public class UISpinButton : MonoBehaviour
{
    public static bool AutoMode = false;

    // NGUI's click message
    void OnClick()
    {
        if (ScreenSlots.buttons_locked)
            return;
        if (UISlotController.isPlaying)
            UISlotController.instance.Stop();
        else
            UISlotController.instance.Spin();
    }
}
