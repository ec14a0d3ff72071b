using UnityEngine;

/// <summary>
/// Base of the in-game pause pages, the in-game twin of MenuScreen: Menu is the IngamePause that
/// opened the page.
/// </summary>
public class PauseScreen : ScreenPage
{
	public new IngamePause Menu
	{
		get { return (IngamePause)base.Menu; }
		set { base.Menu = value; }
	}

	/// <summary>
	/// Default back action: return to the main pause page (or the score page in score mode).
	/// </summary>
	public virtual void Back()
	{
		Menu.OpenMainMenu();
	}
}
