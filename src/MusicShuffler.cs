/*
 * Plays the assigned clips endlessly in a random order fixed at startup. Start shuffles the array
 * in place, then a coroutine checks once a second and, when nothing is playing, starts the next
 * clip, wrapping back to the first after the last.
 */
using UnityEngine;
using System.Collections;

public class MusicShuffler : MonoBehaviour
{

    public AudioClip[] audioClips;
    private AudioSource musicAudioSource;
    private int indexLastPlayed = 0;

    void Start()
    {
        musicAudioSource = GetComponent<AudioSource>();
        Shuffle(audioClips);
        StartCoroutine(PlayMusic());
    }

    IEnumerator PlayMusic()
    {
        while (true)
        {
            if (!musicAudioSource.isPlaying)
            {
                musicAudioSource.clip = GetRandomAudioClip();
                musicAudioSource.Play();
            }
            yield return new WaitForSeconds(1);
        }
    }

    AudioClip GetRandomAudioClip()
    {
        return audioClips[indexLastPlayed++ % audioClips.Length];
    }

    void Shuffle(AudioClip[] array)
    {
        int p = array.Length;
        while (p > 1)
        {
            // Integer Random.Range excludes p, and p is decremented afterwards, so each pass swaps
            // the last unshuffled slot with a random slot at or before it.
            int r = Random.Range(0, p--);
            AudioClip tmpData = array[p];
            array[p] = array[r];
            array[r] = tmpData;
        }
    }
}
