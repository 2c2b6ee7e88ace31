/*
 * Maps each HapticType to an iOS haptic call in Play, which returns at once while on is false, so
 * nothing in the switch runs then.
 */
using UnityEngine;

public class Haptics
{
    public bool on = true;
    public void Play(HapticType hType)
    {
        if(!on)
        {
            return;
        }
        switch(hType)
        {
            case HapticType.GoodSwipe:
                HapticFeedbackIOS.ImpactFeedback(2);
                break;
            case HapticType.Impact:
                HapticFeedbackIOS.ImpactFeedback(3);
                break;
            // The only case that also plays a sound, so turning haptics off silences it too; types
            // with no case do nothing.
            case HapticType.BadSwipe:
                HapticFeedbackIOS.NotificationFeedbackWarning();
                Services.AudioManager.PlayBadNews();
                break;
            case HapticType.Button:
                HapticFeedbackIOS.SelectionFeedback();
                break;
            case HapticType.Success:
                HapticFeedbackIOS.NotificationFeedbackSuccess();
                break;
        }
    }
}
