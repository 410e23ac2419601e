/*
 * Each Play method fires one clip from the injected Settings as a one-shot on the serialized
 * AudioSource, so a new sound layers over one still playing instead of cutting it off.
 */
using UnityEngine;
using Zenject;

/// <summary>
/// Plays the game's clips from Settings through the scene's AudioSource.
/// </summary>
public class AudioHandler : MonoBehaviour
{
    [Inject]
    private Settings _settings;

    [SerializeField]
    private AudioSource _audioSource;

    public void PlayMove()
    {
        _audioSource.PlayOneShot(_settings.moveClip);
    }

    public void PlaySuccess()
    {
        _audioSource.PlayOneShot(_settings.successClip);
    }

    public void PlayFail()
    {
        _audioSource.PlayOneShot(_settings.failClip);
    }

    [System.Serializable]
    public class Settings
    {
        public AudioClip moveClip;
        public AudioClip successClip;
        public AudioClip failClip;
    }
}
