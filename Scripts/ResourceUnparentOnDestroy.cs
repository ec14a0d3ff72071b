/*
 * Holds a transform registered by ResourceManager and, when OnParentDestroy is invoked, re-parents
 * it under the manager's transform.
 */
using UnityEngine;

public class ResourceUnparentOnDestroy : MonoBehaviour 
{
	public bool m_loggingEnabled = false;

	Transform m_transform;
	
	public void RegisterTransform(Transform xform)
	{
		m_transform = xform;
	}
	
	public void OnParentDestroy()
	{
		if (m_loggingEnabled)
		{
			Debug.Log("ResourceUnparentOnDestroy::OnParentDestroy: " + gameObject.name + ", Frame: " + Time.frameCount.ToString());
		}

		if (m_transform)
		{
			m_transform.parent = ResourceManager.GetTransform();
		}
	}
}
