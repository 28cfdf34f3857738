using System;
using UnityEngine;
using EvbeDor;

public class FrameRate : MonoBehaviour
{

    [SerializeField]
    private UILabel m_frameRate;
	
	float m_accum   = 0; // FPS accumulated over the interval
    int m_frames  = 0; // Frames drawn over the interval
    float m_timeLeft;    // Left time for current interval

    float m_updateInterval = 0.5f; // How often should the number update

    private void Start()
    {
        m_frameRate.text = string.Empty;
        transform.localPosition = new Vector3(EvbeDorUtilities.RootScreenWidth() / 2,
            EvbeDorUtilities.RootScreenHeight() / 2);
    }

    private void Update() {
        // m_timeLeft starts at 0, so the first Update shows a one-frame reading.
        m_timeLeft -= Time.deltaTime;
        // Adds the instantaneous FPS scaled by timeScale. For example, deltaTime 0.02 at timeScale
        // 1 adds 50.
        m_accum += Time.timeScale / Time.deltaTime;
        ++m_frames;

        // Interval ended - update GUI text and start new interval
        if(m_timeLeft <= 0.0) {
            // Mean of the per-frame values. For example, 25 frames summing to 1500 give 60.
            float fps = m_accum / m_frames;
            m_frameRate.text = String.Format("{0:F2} FPS",fps);
            
            // Below 10 is red, 10 up to 24 is yellow, and 24 and above is green.
            if (fps < 10)
            {
                m_frameRate.color = Color.red;
            }
            else 
            {
                if (fps < 24)
                {
                    m_frameRate.color = Color.yellow;
                }
                else
                {
                    m_frameRate.color = Color.green;
                }
            }
            m_timeLeft = m_updateInterval;
            m_accum = 0;
            m_frames = 0;
        }
    }
}
