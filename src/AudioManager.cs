using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public GameObject audioPrefab;//prefab thats an audio source object
    [HideInInspector]
    public AudioSource[] sounds;
    [Header("Sound Packs")]
    public SoundPack[] soundPacks;
    public int currentSoundPack;
    public AudioClip SFX_LineDragged { get { return soundPacks[currentSoundPack].SFX_LineDragged; } }
    public AudioClip SFX_LineFinished { get { return soundPacks[currentSoundPack].SFX_LineFinished; } }
    public AudioClip SFX_LineClicked { get { return soundPacks[currentSoundPack].SFX_LineClicked; } }
    public AudioClip SFX_Error { get { return soundPacks[currentSoundPack].SFX_Error; } }
    public AudioClip SFX_LevelOver { get { return soundPacks[currentSoundPack].SFX_LevelOver; } }
    public AudioClip SFX_LevelStarted { get { return soundPacks[currentSoundPack].SFX_LevelStarted; } }
    [Header("Misc")]
    public float baseVolume;
    public float loudVolume;
    public SpriteRenderer spriteRenderer;
    public Sprite[] sprites;
    public bool muted =false;
    public void Initialize()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = Services.Visuals.connectorColor;
        // Pool of 32 sources; if all are busy, the Play methods skip the sound.
        sounds = new AudioSource[32];
        muted = false;
        for (int i = 0; i < sounds.Length; i ++)
        {
            GameObject au = Instantiate(audioPrefab, transform);//Create a new audio object that is a child of this to reduce clutter
            sounds[i] = au.GetComponent<AudioSource>();//Get the audio source
            sounds[i].loop = false;//No looping even if the settings have it looping
        }
        // The mute button sits above the grid in portrait and by the last column in landscape,
        // offset by menuVector and the grid's position.
        if (!Services.GameController.grid.landscape)
        {
            transform.position = -Services.GameController.grid.menuVector + new Vector3(0, Services.GameController.grid.verticalDistance * 1.75f);
            transform.position += Services.GameController.grid.transform.position;
        }
        else
        {
            transform.position = -Services.GameController.grid.menuVector + new Vector3((Services.GameController.grid.width-1) * Services.GameController.grid.horizontalDistance, Services.GameController.grid.verticalDistance * 0.55f);
            transform.position += Services.GameController.grid.transform.position;
        }
    }

    public void Update()
    {
        spriteRenderer.color = Services.Visuals.shapeColor;
    }
    public void PlayWoosh(int currentSides, int numSides)
    {
        PlayWoosh(currentSides, numSides, false);
    }
    public void PlayWoosh(int currentSides, int numSides,bool select)//Plays the wooshing sound
    {
        if (muted) { return; }
        foreach (AudioSource a in sounds)//Try to find an audio source that isnt in use/isnt loud
        {
            if (!a.isPlaying)
            {
                a.volume = baseVolume*0.35f;
                a.pitch = 1f;//Reset the pitch
                if ((currentSides == 1) && !select)//if this is the first side we are drawing
                {
                    // First side: pitch is 1 + (numSides-3)/6, so a triangle plays at 1.0 and a
                    // hexagon at 1.5.
                    float val = (numSides-3f) / 6f;//the greater the number of sides, the heigher the note will be
                    a.pitch = 1 + val;
                    a.PlayOneShot(SFX_LineFinished);
                }
                else//if we already have some sides
                {
                    //The lower the number of sides, the lower the note will be
                    float val = (1 - (float)currentSides / numSides);
                    a.pitch = 1 + val;
                    a.PlayOneShot(SFX_LineDragged);
                }
                return;
            }
        }
    }
    public void PlayTink()//Plays the tink sound (starting to draw)
    {
        if (muted) { return; }
        foreach (AudioSource a in sounds)//Try to find an audio source that isnt in use/isnt loud
        {
            if (!a.isPlaying)
            {
                a.pitch = 1f;
                a.volume = baseVolume*0.3f;
                a.PlayOneShot(SFX_LineClicked);
                return;
            }
        }
    }
    public void PlayBadNews()//Plays the error sound (make a bad choice??)
    {
        if (muted) { return; }
        foreach (AudioSource a in sounds)//Try to find an audio source that isnt in use/isnt loud
        {
            if (!a.isPlaying)
            {
                a.pitch = 1f;
                a.volume = baseVolume*0.25f;
                a.PlayOneShot(SFX_Error);
                return;
            }
        }
    }
    public void PlayFinish()
    {
        if (muted) { return; }
        foreach (AudioSource a in sounds)//Try to find an audio source that isnt in use/isnt loud
        {
            if (!a.isPlaying)
            {
                Debug.Log(System.Array.IndexOf(sounds, a));
                a.pitch = 1f;
                a.volume = baseVolume*0.5f;
                a.PlayOneShot(SFX_LevelOver);
                return;
            }
        }
    }
    public void PlayOpen()
    {
        if (muted) { return; }
        foreach (AudioSource a in sounds)//Try to find an audio source that isnt in use/isnt loud
        {
            if (!a.isPlaying)
            {
                a.pitch = 1f;
                a.volume = baseVolume * 0.5f;
                a.PlayOneShot(SFX_LevelStarted);
                return;
            }
        }
    }

    bool hovered = false;
    private void OnMouseDown()
    {
        // The sprite shows the new state: sprites[1] when muting, sprites[0] when unmuting.
        if (!muted)
        {
            spriteRenderer.sprite = sprites[1];
        }
        else
        {
            spriteRenderer.sprite = sprites[0];
        }
        muted = !muted;
        // Called after the toggle, so the tink only plays when sound is turned back on.
        PlayTink();
    }
    private void OnMouseOver()
    {
        hovered = true;
    }
    private void OnMouseExit()
    {
        hovered = false;
    }
}
