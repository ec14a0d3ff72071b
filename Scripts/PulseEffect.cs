/*
 * Each frame sets all four channels of the renderer's material color to one sine-driven value, so
 * the object pulses; offset shifts each instance's phase.
 */
using UnityEngine;

class PulseEffect : MonoBehaviour {
    
    Material material;
    
    public float offset;
    public float speed = 1f;
    public float portion = 1.0f;
    public float minimum;
    
    void Start()
    {
        material = this.renderer.material;
    }
    
    void Update()
    {
        // Changes the effect count over time.
        float value = Mathf.Sin((Time.time + this.offset) * speed) * 0.5f + 0.5f;
        
        // Maps the 0..1 wave onto minimum..minimum+portion.
        value = (value * portion) + minimum;
        
        Color color = new Color(value, value, value, value);
        material.color = color;
    }
}
