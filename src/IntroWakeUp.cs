/*
 * Plays the intro video from StreamingAssets over the camera's near plane at full opacity, then
 * hands control to the WakeUp object. Until the player reports that it is playing, each frame sets
 * the URL again and calls Play. After that, each frame waits for playback to end, then activates
 * WakeUp and destroys this object.
 */
using UnityEngine;
using UnityEngine.Video;
using System.IO;
using System.Runtime.InteropServices;



public class IntroWakeUp : MonoBehaviour {
    private bool started = false;
    public VideoPlayer video;

    [DllImport("__Internal")]
    private static extern void openWindow(string url);

    public WakeUp wakeUp;

    private void Awake() {

    }

    // Update is called once per frame
    void Update() {

        if (!started) {
            video.url = Path.Combine(Application.streamingAssetsPath, "soldariointro.m4v");
            video.renderMode = VideoRenderMode.CameraNearPlane;
            video.targetCameraAlpha = 1f;
            
            video.Play();
            if (video.isPlaying) {
                started = true;
            }
        } else {
            if (!video.isPlaying) {
                wakeUp.gameObject.SetActive(true);
                Destroy(this.gameObject);
            }
        }
    }
    public void OpenLinkJSPlugin(string link) {
        openWindow(link);
    }
}
