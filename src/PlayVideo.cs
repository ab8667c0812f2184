using UnityEngine;
using UnityEngine.Video;

public class PlayVideo : MonoBehaviour
{
    public Material videoMat;
    public string Path;
    public bool isLoop;

    // Plays the clip at Path through the engine's video player.
    public void Play()
    {
        VideoPlayer player = gameObject.GetComponent<VideoPlayer>();
        if (player == null)
            player = gameObject.AddComponent<VideoPlayer>();
        player.url = Path;
        player.isLooping = isLoop;
        player.Play();
    }
}
