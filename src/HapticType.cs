/// <summary>
/// Haptic feedback kinds for good and bad swipes, impacts, buttons and success.
/// </summary>
public enum HapticType { GoodSwipe, Impact, BadSwipe, Button, Success }
