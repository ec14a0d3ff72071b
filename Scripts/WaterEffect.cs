/*
 * Scrolls the renderer's main texture offset over time, using separate offset and speed settings
 * for U and V.
 */
using UnityEngine;

class WaterEffect : MonoBehaviour
{
    public float u_offset = 0f;
    public float v_offset = 0f;
    public float u_speed = 1f;
    public float v_speed = 1f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Vector2 temp = new Vector2((Time.time + u_offset) * u_speed, (Time.time + v_offset) * v_speed);

        // Keeps only the fractional part so the offset stays in [0, 1). For example, at time 2.3
        // with offset 0 and speed 1, U is 0.3.
        temp.x -= Mathf.Floor(temp.x);
        temp.y -= Mathf.Floor(temp.y);
        renderer.material.SetTextureOffset("_MainTex", temp);
    }
}
