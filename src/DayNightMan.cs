/*
 * Advances a time of day from 0 to 24 hours each frame, faster or slower depending on whether it
 * is night, dawn or dusk, or day, and drives the sky's Timeline from it. Only the master client
 * broadcasts its Timeline, at random 30 to 60 second intervals, and receivers overwrite both tod
 * and the sky. setRandomTime picks a weighted random hour locally.
 */
using System;
using UnityEngine;

public class DayNightMan : Photon.MonoBehaviour {

    public float tod;
    private float cinc;
    public float dayMultiplier;
    public float nightMultiplier;
    public float sunsetMultiplier;
    public uSkyManager m_uSkyManager;
    private float tsyncCount;
    public Color lerpedColor = UnityEngine.Color.white;    
    public float startTime = 12.0f;    
    public float speed = 10.0f;    
    public float inc = 0.01f;
    private AudioSource soundNightCrickets;
    private AudioSource soundNightHawk;
    private AudioSource soundNightOwl;
    private AudioSource soundDayBirds;

    public AudioSource[] soundSources;
    private static DayNightMan s_Instance = null;

    public static DayNightMan instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(DayNightMan)) as DayNightMan;
            }
            if (s_Instance == null)
            {
                var obj = new GameObject("DayNightMan");
                s_Instance = obj.AddComponent(typeof(DayNightMan)) as DayNightMan;
                Debug.Log("Could not locate an DayNightMan object.  AManager was Generated Automaticly.");
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Needs m_uSkyManager assigned before it runs. The first broadcast is scheduled 30 to 60
    /// seconds after start.
    /// </summary>
    void Awake()
    {
        soundSources = GetComponents<AudioSource>();
        m_uSkyManager.Timeline = startTime;
        tod = startTime;
        tsyncCount = Time.time + UnityEngine.Random.Range(30f, 60f);
    }

    void Update()
    {
        // Hours 5 to 5.5, 6.5 to 17.5 and 18.75 to 19 fall through to the day rate. For example,
        // 5.2 uses dayMultiplier.
        if (tod < 5 || tod > 19)
        {            
            cinc = Time.deltaTime * nightMultiplier;
        }
        else if (tod > 5.5f && tod < 6.5f || tod > 17.5f && tod < 18.75f)
        {            
            cinc = Time.deltaTime * sunsetMultiplier;
        }
        else
        {            
            cinc = Time.deltaTime * dayMultiplier;
        }
        tod = tod + cinc;
        // Wraps to exactly 0, so any overshoot past 24 in that frame is dropped.
        if (tod > 24)
        {
            tod = 0f;
        }
        m_uSkyManager.Timeline = tod;
        if (PhotonNetwork.isMasterClient)
        {
            if (Time.time > tsyncCount)
            {
                tsyncCount = Time.time + UnityEngine.Random.Range(30f, 60f);
                syncDayNight();
            }
        }
    }

    public void syncDayNight()
    {
        photonView.RPC("rpc_syncDayNight", PhotonTargets.Others, m_uSkyManager.Timeline);
    }

    [RPC]
    private void rpc_syncDayNight(float hhour)
    {
        tod = hhour;
        m_uSkyManager.Timeline = hhour;
    }

    public void setRandomTime()
    {
        // A roll of 0 to 99 gives 9% for 19 to 24, 10% for 0 to 5, 20% for 5.5 to 7, 20% for 15.5
        // to 17.5 and 41% for 7 to 15.5. Other clients see the new hour only through syncDayNight.
        int roll = UnityEngine.Random.Range(0, 100);
        float hour = 0f;
        if (roll > 90)
        {
            hour = UnityEngine.Random.Range(19f, 24f);
        }
        else if (roll > 80)
        {
            hour = UnityEngine.Random.Range(0f, 5f);
        }
        else if (roll > 60)
        {
            hour = UnityEngine.Random.Range(5.5f, 7f);
        }
        else if (roll > 40)
        {
            hour = UnityEngine.Random.Range(15.5f, 17.5f);
        }
        else if (roll <= 40)
        {
            hour = UnityEngine.Random.Range(7f, 15.5f);
        }
        tod = hour;
        m_uSkyManager.Timeline = hour;
    }
}
