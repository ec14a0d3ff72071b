/*
 * Counts down clicks from three: each ClickUnit call lowers the counter and destroys the object
 * once it reaches zero, returning true only then, while each GUI repaint draws a red bar above the
 * mesh with a green part sized by the clicks left.
 */
using System;
using UnityEngine;

public class NPCBehavior : MonoBehaviour
{
	private int maxClicks = 3;
	private int currentClick;
	private Rect healthBar;
  private Transform myTransform;
  private Vector3 tempVector;
  private Texture2D healthBarBG;
  private Texture2D healthBarFG;
  
  // Use this for initialization
  void Start()
  {
  	myTransform = transform;
  	
  	currentClick = maxClicks;
  	
  	healthBarBG = new Texture2D(1, 1, TextureFormat.RGB24, false);
  	healthBarBG.SetPixel(0, 0, Color.red);
  	healthBarBG.Apply();
  	
  	healthBarFG = new Texture2D(1, 1, TextureFormat.RGB24, false);
  	healthBarFG.SetPixel(0, 0, Color.green);
  	healthBarFG.Apply();
  }
  
	// Update is called once per frame
	void Update ()
	{  
	}
	
	public bool ClickUnit()
	{
		currentClick--;
		
		if(currentClick <= 0)
		{
			Destroy(gameObject);
			return true;
		}
		return false;
	}

  
  private void OnGUI()
  {
  	if(Event.current.type.Equals(EventType.Repaint))
  	{
  		DrawHealthBar();
  	}
  }

  private void DrawHealthBar()
  {
  	tempVector = myTransform.position;
  	float num = gameObject.GetComponent<MeshFilter>().mesh.bounds.size.y;
  	tempVector.y = tempVector.y + num;
  	
  	tempVector = Camera.main.WorldToScreenPoint(tempVector);
  	
  	// Screen y is flipped because GUI coordinates grow downward from the top, and subtracting 50
  	// centres the 100-pixel bar on the point.
  	healthBar.Set(tempVector.x - 50, Screen.height - tempVector.y - num, 100, 10);
  	
  	// Example: after one click, 2/3 makes the green part about 67 of 100 pixels wide.
  	float healthPercentage = (float)currentClick / maxClicks;
  	
  	GUI.BeginGroup(healthBar);
  	GUI.DrawTexture(new Rect(0, 0, healthBar.width, healthBar.height), healthBarBG, ScaleMode.StretchToFill);
  	GUI.DrawTexture(new Rect(0, 0, healthBar.width * healthPercentage, healthBar.height), healthBarFG, ScaleMode.StretchToFill);
  	GUI.EndGroup();
  }
	

}
