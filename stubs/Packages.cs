// Stand-ins for the packages the scripts use: TextMesh Pro (TMPro), the iOS haptics plugin, and
// the engine namespaces the scripts import without calling.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}

namespace UnityEngine.UI { class Imported { } }
namespace UnityEngine.SceneManagement { class Imported { } }
namespace UnityEngine.EventSystems { class Imported { } }

public enum HapticFeedbackIOSStyle { FeedbackStyleLight, FeedbackStyleMedium, FeedbackStyleHeavy }

/// <summary>No device: each call writes a line.</summary>
public static class HapticFeedbackIOS
{
    static void Say(string what) => Engine.Output.WriteLine("haptic " + what);
    public static void InitSelectionFeedback() => Say("init selection");
    public static void InitImpactFeedback(HapticFeedbackIOSStyle style) => Say("init impact " + style);
    public static void InitNotificationFeedback() => Say("init notification");
    public static void ImpactFeedback(int style) => Say("impact " + style);
    public static void SelectionFeedback() => Say("selection");
    public static void NotificationFeedbackWarning() => Say("warning");
    public static void NotificationFeedbackSuccess() => Say("success");
}
