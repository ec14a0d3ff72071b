using UnityEngine;

//All the UI scripts will inherit this. Has an OnOrientationChange that will be called whenever the screen TOGGLES orientations.
//So for example switching from Landscape Left to Landscape Right it'll call OnOrientationChange.
public class UIBase : MonoBehaviour
{
	DeviceOrientation m_lastOrient;
	
	public virtual void Start()
	{
		m_lastOrient = Input.deviceOrientation;
	}
	
	public virtual void Update ()
	{
		// FaceUp and FaceDown are ignored, so laying the device flat fires nothing. A change is
		// reported only on reaching a different upright orientation.
		if(m_lastOrient != Input.deviceOrientation && 
			Input.deviceOrientation != DeviceOrientation.FaceDown && Input.deviceOrientation != DeviceOrientation.FaceUp)
		{
			m_lastOrient = Input.deviceOrientation;
			OnScreenOrient(m_lastOrient);
		}
	}
	
	/// <summary>
	/// Override hook; by default it does nothing.
	/// </summary>
	protected virtual void OnScreenOrient(DeviceOrientation orient)
	{
	}
}
