/*
 * Sweeps the "_Mask" texture offset of a UITexture across horizontally after a wait. It waits
 * delay seconds, then moves the offset from -0.5 to the right at speed units per second. Once the
 * offset passes 0.5, the wait starts again.
 */
using UnityEngine;

public class CircuitShaderController : MonoBehaviour
{
    public float speed = 1.0f;
    private float position;
    public float delay = 3f;
    private float time = 0;
    private UITexture m_texture;
    // Use this for initialization
    void Awake()
    {
        this.m_texture = this.gameObject.GetComponent<UITexture>();
    }

    // Update is called once per frame
    void Update()
    {
        if (time < delay)
        {
            time += Time.deltaTime;
            position = -0.5f;
            // During the wait the offset is not written, so the mask keeps its last position, just
            // past 0.5.
            return;
        }
        position += speed * Time.deltaTime;

        m_texture.material.SetTextureOffset("_Mask", new Vector2(position, 0));
        // With speed 1 and delay 3, each cycle is a 3 s pause followed by about a 1 s sweep.
        if (position > 0.5f)
        {
            time = 0.0f;
        }
    }
}
