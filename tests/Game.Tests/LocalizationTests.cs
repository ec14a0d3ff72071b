using UnityEngine;
using Xunit;

public class LocalizationTests : GameTest
{
	// Job 25: the MainMenu's StoreManager loads the "inventory" table (strings.xml); MenuManager's
	// Start loads "copyright". Each id gives its text in the current language, English; the data
	// has no French, and a missing id or table gives null.
	[Fact]
	public void LocalizerGivesEachTablesEnglishTextsAndNullForAMissingId()
	{
		Scenes.Boot();
		Program.Command("load MainMenu");
		Localizer.LoadStrings("copyright", "copyright");
		Assert.Equal("Medkit", Localizer.GetString("inventory", 0).GetCurrentLocalization());
		Assert.Equal("Revive", Localizer.GetString("inventory", 53).ToString());
		Assert.Equal("Easy", Localizer.GetString("inventory", 46).GetCurrentLocalization());
		Assert.Equal("Come and play", Localizer.GetString("inventory", 100).GetCurrentLocalization());
		Assert.Equal("Copyright notice (DC).", Localizer.GetString("copyright", 0).GetCurrentLocalization());

		Assert.Equal(LocalizedString.Language.EN, Localizer.Language);
		Assert.Equal("Medkit", Localizer.GetString("inventory", 0).GetLocalization(LocalizedString.Language.EN));
		Assert.Equal("(No Localization)", Localizer.GetString("inventory", 0).GetLocalization(LocalizedString.Language.FR));
		Assert.Null(Localizer.GetString("inventory", 9999));
		Assert.Null(Localizer.GetString("credits", 0));
	}
}
