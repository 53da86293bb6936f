/*
 * Drives the VideoPlayer on the same object. InitVideo points it at VideoUrl with direct audio,
 * then Play and Stop forward to it; each method looks up the player again and does nothing when
 * none is attached.
 */
using UnityEngine;

using UnityEngine.Networking;

using UnityEngine.Video;



public class OnlineVideoController : MonoBehaviour

{

    public string VideoUrl;

    public void InitVideo()

    {

        var m_Video = GetComponent<VideoPlayer>();

        if (m_Video != null)

        {

            m_Video.url = VideoUrl;

            m_Video.audioOutputMode = VideoAudioOutputMode.Direct;

            m_Video.EnableAudioTrack(0, true);

            // Prepare runs asynchronously, so the video may not be ready when InitVideo returns.
            m_Video.Prepare();

        }

    }



    public void Play()

    {

        var m_Video = GetComponent<VideoPlayer>();

        if (m_Video != null)

        {

            m_Video.Play();

        }

    }



    public void Stop()

    {

        var m_Video = GetComponent<VideoPlayer>();

        if (m_Video != null)

        {

            m_Video.Stop();

        }

    }

}
