/*
 * Spins its object every frame about an axis chosen in Start: the Y axis, a random axis, or none,
 * at m_Speed scaled by that axis vector and the frame time.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

public class AstronomicalObject : MonoBehaviour
{
	public enum RotationType
	{
		ROTATION_NONE,
		ROTATION_Y,
		ROTATION_RANDOM
	};
	
	
	public RotationType m_RotationType = RotationType.ROTATION_NONE;
	public float m_Speed = 0;
	
	protected Transform		m_MyTransform;
	protected GameObject	m_myGameObject;
	
	private Vector3			m_vRotationEuler;
	
	void Start()
	{
		m_MyTransform = transform;
		m_myGameObject = gameObject;
		
		if (m_RotationType == RotationType.ROTATION_Y)
		{
			// With Y rotation a zero speed becomes 1, so the object always turns; random rotation
			// keeps a zero speed and stays still.
			if (m_Speed == 0)
			{
				m_Speed = 1;	
			}
			
			m_vRotationEuler = Vector3.up;
		}
		else if (m_RotationType == RotationType.ROTATION_RANDOM)
		{
			// Each component lies in [0, 1], so the axis is not normalized and its length also
			// scales the turn rate.
			m_vRotationEuler = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
		}
	}
	
	void Update()
	{
		if (m_RotationType != RotationType.ROTATION_NONE)
		{
			m_MyTransform.Rotate(m_vRotationEuler * (Time.deltaTime * m_Speed));	
		}
	}
}
