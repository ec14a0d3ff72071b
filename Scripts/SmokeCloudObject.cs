/*
 * On Awake, spawns the smoke particle prefab at its position and destroys it after a fixed 10
 * seconds; destroys itself once m_fLifespan seconds have elapsed.
 */
using UnityEngine;

public class SmokeCloudObject : MonoBehaviour 
{
	public float m_fCurrLife = 0f;
	public float m_fLifespan = 10f;
	
	
	void Awake()
	{
		m_fCurrLife = m_fLifespan;
		Debug.Log("smoke cloud");
		string sName = "MFV/Particles/Powers/pwrFx_SmokeCloud";
		Quaternion q = Quaternion.identity;
		GameObject g = Object.Instantiate( Resources.Load( sName), gameObject.transform.position, q) as GameObject;
		Destroy (g, 10);
		
	}
		
	void Update()
	{
		m_fCurrLife -= Time.deltaTime;
			
		if( m_fCurrLife <= 0)
		{
			Destroy ( gameObject);
		}
	}
}
