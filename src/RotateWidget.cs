using UnityEngine;

public class RotateWidget : MonoBehaviour
{
    public float m_rotateSpeed = 360.0f;                    // 1회전하는 시간
    public bool m_playOnAwake = true;               // 처음에 플레이할 지
    public Vector3 m_roateAxis = new Vector3(0, 0, -1);     // 회전 축

    private float m_angle;                          // 현재 각도
    private float m_time;                           // 애니메이션을 위한 타임 파라미터
    private bool m_start;                           // 동작하기 시작했는지 개별 시작을 위한 플래그

    void Awake()
    {
        m_angle = 0.0f;
        m_time = 0.0f;
        m_start = m_playOnAwake;
    }
    void Update()
    {
        if (m_start)
        {
            // With the default 360, speedFactor is 1 and the sine is 1, so the angle grows by 360
            // degrees per second, one full turn each second.
            float speedFactor = 360.0f / m_rotateSpeed;
            m_angle = Mathf.Abs(Mathf.Sin((Mathf.PI / speedFactor) / 2) * m_time) * 360;	// 각도 계산
            gameObject.transform.localRotation = Quaternion.Euler(m_roateAxis * m_angle);   // 각도 설정
            m_time += Time.deltaTime;
        }
    }

    // 스프라이트 회전하기 시작
    public void StartRotation()
    {
        m_start = true;
    }

    // 스프라이트 회전 멈추기
    public void Stop()
    {
        m_start = false;
    }

    /// <summary>
    /// Also stops rotation and returns to angle zero. Stop keeps m_time, so StartRotation after
    /// Stop resumes from the same angle.
    /// </summary>
    public void Reset()
    {
        m_start = false;
        m_time = 0.0f;
        gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
}
