// Stand-in for Cartoon FX's CFX_AutoDestructShuriken script (JMO), written for this build.
using UnityEngine;

public class CFX_AutoDestructShuriken : MonoBehaviour
{
	// Destroys its GameObject once its particle system has finished.
	private void Update()
	{
		ParticleSystem ps = GetComponent<ParticleSystem>();
		if (ps != null && !ps.IsAlive(true))
		{
			Destroy(gameObject);
		}
	}
}
