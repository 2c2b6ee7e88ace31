/*
 * Static fields let any script reach the shared controller, visuals, haptics and audio objects.
 */
using UnityEngine;

public enum State { InGame, NewGame, Won, Normal }
public static class Services {
    public static GameController GameController;
    public static Visuals Visuals;
    public static Haptics Haptics;
    public static AudioManager AudioManager;
}
