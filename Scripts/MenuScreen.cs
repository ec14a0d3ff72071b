/*
 * Base class for menu screens: exposes the owning manager as a MenuManager and, on Back, plays the
 * click and returns to the main menu.
 */
using UnityEngine;

public class MenuScreen : ScreenPage
{
	public MenuManager Menu
	{	
		get{ return (MenuManager)base.Menu;  }
		set{ base.Menu = value;  }
	}


	public virtual void Back()
	{
		Menu.PlayMenuButtonSound();

		Menu.OpenMainMenu();
	}
}
