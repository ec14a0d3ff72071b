using UnityEngine;

class CoastlineEffect : MonoBehaviour
{
    public float portion = 0.0f;
    public float speed = 1.0f;
    public float offset = 1.0f;

	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Sine maps to 0..1 and is scaled by portion, so the vertical UV offset swings between 0
        // and portion.
        Vector2 uv = new Vector2(0, Mathf.Sin((Time.time + offset) * speed) * 0.5f + 0.5f) * portion;

        // Writes the shared material, so every renderer using it scrolls together.
        renderer.sharedMaterial.SetTextureOffset("_MainTex", uv);

	}
}
