using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class GameAudio : MonoBehaviour
{
    // Pour le singleton
    public static GameObject SingletonObject = null;
    public static GameAudio SingletonComponent;

    // Listes de pistes audio
    //
    // Chemin des pistes de la musique
    List<string> m_listMusics;

    // Volume de la musique (pari:1.0f)
    float m_fMusicVolume = 1.0f;

    // Chemin de l'ambience en cours
    string m_strAmbiantPath = string.Empty;

    // Volume de l'ambience (pari:1.0f)
    float m_fAmbiantVolume = 1.0f;

    //--------------------------------------------------------------------
    // Moteurs des musiques
    //
    // Le principal - La partie en cours, on peut changer dans la liste avec PlayNextMusic
    GameObject m_pMusicObjectA = null;
    AudioSource m_pMusicAudioSourceA = null;
    string m_strCurrentMusicPath = string.Empty;
    // Le secondaire - l'ancienne ressource quand on est en train de mixer
    GameObject m_pMusicObjectB = null;
    AudioSource m_pMusicAudioSourceB = null;
    // AudioSource c'est l'ambience - pour ne pas surcharger les deux autres
    GameObject m_pMusicObjectAmbiant = null;
    AudioSource m_pMusicAudioSourceAmbiant = null;

    // Mixe des musiques
    public AudioMixerGroup MixerGroupMusic;
    public AudioMixerGroup MixerGroupAmbiant;

    // Pour faire les mixes
    AudioSource m_pCurrentMusicAudioSource = null;
    AudioSource m_pPreviousMusicAudioSource = null;

    //--------------------------------------------------------------------
    // Effets sonores - cris, camion
    //
    // Les sources audios
    // Liste de 32 sfx OneShoot
    List<AudioSource> m_listSfx;
    int m_iSFxIndex = 0;

    // Liste des 16 sfx Loop
    List<AudioSource> m_listSfxLoop;
    int m_iSFxLoopIndex = 0;

    // Mixe des sources
    public AudioMixerGroup MixerGroupScreams;
    public AudioMixerGroup MixerGroupTruck;

    //--------------------------------------------------------------------
    // Pour le mixe et les delais de chaque element
    // Delai entre le début de la transition (dans la boucle du premier et dans
    // le début dans la boucle du second).
    float m_fDelayIn = 0.3f;
    // Temps de fade in (début de la transition + m_fDelay)
    float m_fFadeTimeIn = 0.3f;
    // Temps de fade out
    float m_fFadeTimeOut = 0.3f;
    // Index de la musique jouée
    int m_iCurrentIndex;
    // Volumes des musiques, courant et précédent
    float m_fCurrentMusicVolume;
    float m_fPreviousMusicVolume;

    // Délai d'attente
    float m_fCurrentDelay;

    //============================================================
    //
    //  Recuperation du singleton
    //
    //============================================================

    // ici, on recupere l'objet si il existe deja
    public static GameAudio GetGameAudio()
    {
        // Lazy lookup: the first call searches the scene, and later calls reuse the cached
        // component.
        if (SingletonComponent == null)
        {
            // Returns null if no GameAudio exists in the scene, and callers use the result
            // directly.
            SingletonComponent = (GameAudio)FindObjectOfType(typeof(GameAudio));
        }

        return SingletonComponent;
    }

    //============================================================
    //
    //  Awake
    //
    //============================================================
    void Awake()
    {
        //--------------------------------------------------------
        // Elements de chaque source
        //
        // Liste des musiques
        m_listMusics = new List<string>();
        // The playlist holds a single path, so PlayNextMusic always replays this track.
        m_listMusics.Add("Audio/Track02");
        
        m_strAmbiantPath = "Audio/Garden01";

        // 0 - Musique
        m_pMusicObjectA = new GameObject("TrackA");
        m_pMusicAudioSourceA = m_pMusicObjectA.AddComponent<AudioSource>();
        // The mixer groups must be set in the inspector before Awake runs; sources created here do
        // not pick up groups assigned later.
        m_pMusicAudioSourceA.outputAudioMixerGroup = MixerGroupMusic;
        m_pMusicObjectA.transform.parent = gameObject.transform;

        m_pMusicObjectB = new GameObject("TrackB");
        m_pMusicAudioSourceB = m_pMusicObjectB.AddComponent<AudioSource>();
        m_pMusicAudioSourceB.outputAudioMixerGroup = MixerGroupMusic;
        m_pMusicObjectB.transform.parent = gameObject.transform;

        m_pMusicObjectAmbiant = new GameObject("Ambient");
        m_pMusicAudioSourceAmbiant = m_pMusicObjectAmbiant.AddComponent<AudioSource>();
        m_pMusicAudioSourceAmbiant.outputAudioMixerGroup = MixerGroupAmbiant;
        m_pMusicObjectAmbiant.transform.parent = gameObject.transform;


        // 1 - Les sfx OneShoot
        m_listSfx = new List<AudioSource>() ;
        // Fixed pool of 32 one-shot sources; the 33rd call reuses the first and cuts off whatever
        // it was playing.
        for(int i = 0; i < 32; i++)
        {
            GameObject pSfx = new GameObject("Sfx_" + i);
            AudioSource pSource = pSfx.AddComponent<AudioSource>();
            pSfx.transform.parent = gameObject.transform;

            m_listSfx.Add(pSource);
        }


        // 2 - Les sfx en boucle
        m_listSfxLoop = new List<AudioSource>();
        // Fixed pool of 16 looping sources, reused in the same round-robin way as the one-shot
        // pool.
        for (int i = 0; i < 16; i++)
        {
            GameObject pSfx = new GameObject("SfxLoop_" + i);
            AudioSource pSource = pSfx.AddComponent<AudioSource>();
            pSfx.transform.parent = gameObject.transform;

            m_listSfxLoop.Add(pSource);
        }
    }

    //============================================================
    //
    //  Update
    //
    //============================================================
    void Update()
    {
        // Le précédent
        if (m_pPreviousMusicAudioSource)
        {
            if (m_fFadeTimeOut > 0.0f)
            {
                // Fades out linearly from the volume captured at the swap, so it reaches zero
                // after m_fFadeTimeOut seconds: from 1.0 over 0.3 s it loses about 0.055 per frame
                // at 60 fps.
                m_pPreviousMusicAudioSource.volume -= (Time.deltaTime * m_fPreviousMusicVolume) / m_fFadeTimeOut;
            }
            else
            {
                m_pPreviousMusicAudioSource.volume = 0.0f;
            }

            // Once silent the old source is stopped and released, which is what lets the delayed
            // start and fade-in of the new track begin below.
            if (m_pPreviousMusicAudioSource.volume <= 0.0f)
            {
                // Ok on a fini de mixer, on le stop
                m_pPreviousMusicAudioSource.Stop();

                m_pPreviousMusicAudioSource = null;
            }
        }

        // Le courant
        if (m_pPreviousMusicAudioSource)
            return;

        // m_fCurrentDelay is set by PlayMusic; Play() is only called when it runs out, giving a
        // gap of m_fDelayIn (0.3 s) after the fade-out.
        if (m_fCurrentDelay > 0.0f)
        {
            m_fCurrentDelay -= Time.deltaTime;
            if (m_fCurrentDelay <= 0.0f)
            {
                m_fCurrentDelay = 0.0f;
                m_pCurrentMusicAudioSource.Play();
            }
            else
                return;
        }

        if (m_pCurrentMusicAudioSource)
        {
            if (m_pCurrentMusicAudioSource.volume < m_fCurrentMusicVolume)
            {
                if(m_fFadeTimeIn > 0.0f)
                {
                    m_pCurrentMusicAudioSource.volume += (Time.deltaTime * m_fCurrentMusicVolume) / m_fFadeTimeIn;
                }
                else
                {
                    m_pCurrentMusicAudioSource.volume = m_fCurrentMusicVolume;
                }

                // Clamps the step so the volume stops exactly at the requested level instead of
                // overshooting it.
                m_pCurrentMusicAudioSource.volume = Mathf.Min(m_pCurrentMusicAudioSource.volume, m_fCurrentMusicVolume);
            }
        }
    }

    //============================================================
    //
    //  Debut de musique
    //
    //============================================================
    void PlayMusic(string _strTrackPath, float _fVolume)
    {
        // On stop celui d'avant - si il y était encore
        if (m_pPreviousMusicAudioSource)
        {
            m_pPreviousMusicAudioSource.Stop();
        }


        // Le courant devient l'ancien
        m_pPreviousMusicAudioSource = m_pCurrentMusicAudioSource;
        if (m_pPreviousMusicAudioSource)
        {
            // The fade-out rate in Update is based on this captured volume.
            m_fPreviousMusicVolume = m_pPreviousMusicAudioSource.volume;
        }


        // Change de source
        m_pCurrentMusicAudioSource = (m_pCurrentMusicAudioSource == m_pMusicAudioSourceA) ? m_pMusicAudioSourceB : m_pMusicAudioSourceA;

        // Charge la ressource
        AudioClip audioClip = Resources.Load(_strTrackPath) as AudioClip;
        m_pCurrentMusicAudioSource.clip = audioClip;
        m_pCurrentMusicAudioSource.loop = true;
        // The source starts silent and is not played here; Update starts it once the delay has
        // elapsed.
        m_pCurrentMusicAudioSource.volume = 0.0f;
        m_fCurrentMusicVolume = _fVolume;
        m_fCurrentDelay = m_fDelayIn;
    }

    public void PlayNextMusic()
    {
        // Reads the entry before advancing, so the first call plays index 0 and the index wraps
        // after the last entry.
        m_strCurrentMusicPath = m_listMusics[m_iCurrentIndex];

        m_iCurrentIndex++;
        if (m_iCurrentIndex >= m_listMusics.Count)
        {
            m_iCurrentIndex = 0;
        }

       PlayMusic(m_strCurrentMusicPath, m_fMusicVolume);
    }

    public void PlayAmbiant()
    {
        AudioClip audioClip = Resources.Load(m_strAmbiantPath) as AudioClip;

        // Resources.Load returns null for a missing path, and the source then plays nothing.
        m_pMusicAudioSourceAmbiant.clip = audioClip;
        m_pMusicAudioSourceAmbiant.loop = true;
        m_pMusicAudioSourceAmbiant.volume = m_fAmbiantVolume;
        m_pMusicAudioSourceAmbiant.Play();
    }

    //============================================================
    //
    //  Play un son
    //
    //============================================================
    public void PlayScream(AudioClip _pClip)
    {
        PlaySFx(_pClip, MixerGroupScreams);
    }

    public void PlayTruck(AudioClip _pClip)
    {
        PlaySFx(_pClip, MixerGroupTruck);
    }

    public void PlaySFx(AudioClip _pClip, AudioMixerGroup _group)
    {
        if (_pClip)
        {
            // On cherche la source disponible dans l'ordre
            // et on flippe
            AudioSource pSource = m_listSfx[m_iSFxIndex];

            m_iSFxIndex++;
            if (m_iSFxIndex >= m_listSfx.Count)
            {
                m_iSFxIndex = 0;
            }

            // Setup
            pSource.outputAudioMixerGroup = _group;

            pSource.clip = _pClip;
            pSource.loop = false;
            // On peut remettre à jours les parametres
            pSource.Play();
        }
    }

    //============================================================
    //
    //  Play un son en boucle
    //
    //============================================================
    public AudioSource PlaySFxLoop(AudioClip _pClip, AudioMixerGroup _group)
    {
        if (_pClip)
        {
            // On cherche la source disponible dans l'ordre
            // et on flippe
            AudioSource pSource = m_listSfxLoop[m_iSFxLoopIndex];

            m_iSFxLoopIndex++;
            if (m_iSFxLoopIndex >= m_listSfxLoop.Count)
            {
                m_iSFxLoopIndex = 0;
            }

            // Setup
            pSource.outputAudioMixerGroup = _group;
            pSource.clip = _pClip;
            pSource.loop = true;
            // On peut remettre à jours les parametres
            pSource.Play();

            return pSource;
        }

        // A null clip takes no pool slot.
        return null;
    }

    //============================================================
    //
    //  Stop un son en boucle
    //
    //============================================================
    public void StopSFxLoop(AudioSource _pSource)
    {
        if (_pSource)
        {
            _pSource.Stop();
        }
    }

    //============================================================
    //
    //  Stop tous les sons en boucle
    //
    //============================================================
    public void StopAllSFxLoops()
    {
        foreach (AudioSource pSource in m_listSfxLoop)
        {
            pSource.Stop() ;
        }
    }
}
