/*
 * Asset bundling six audio clips for line, error and level events, made from the SoundPack/List
 * entry of the Create menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "SoundPack/List", order = 1)]
public class SoundPack : ScriptableObject {
    public string objectName = "soundPack";

    public AudioClip SFX_LineDragged;
    public AudioClip SFX_LineFinished;
    public AudioClip SFX_LineClicked;
    public AudioClip SFX_Error;
    public AudioClip SFX_LevelOver;
    public AudioClip SFX_LevelStarted;
}
