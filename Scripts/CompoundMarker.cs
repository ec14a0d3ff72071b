using UnityEngine;

public class CompoundMarker : MonoBehaviour 
{
	public UISprite m_rotationSprite;
	public UISprite m_staticSprite;

	public float m_fStaticRadius = 100f;

	private void Start()
	{
		if (m_staticSprite != null)
		{
			// move it to below where it should be
			m_staticSprite.transform.localPosition = Vector3.down * m_fStaticRadius;
		}
	}

	private void LateUpdate()
	{
		// keep the sprite below from rotating with the marker
		if (m_staticSprite != null)
		{
			// Cancels the parent's rotation, so the static sprite stays upright while the marker
			// turns.
			m_staticSprite.transform.localRotation = Quaternion.Inverse(transform.localRotation);
		}
	}
}
