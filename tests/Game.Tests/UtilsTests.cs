/*
 * Checks that the current universe picks the currency key, the bought-item keys and the store ids.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// The universe picks the currency key, the bought-item keys and the store ids.
public class UtilsTests : GameTest
{
	[Theory]
	[InlineData(FigureInfo.UniverseType.DC, "", "02")]
	[InlineData(FigureInfo.UniverseType.MARVEL, "MARVEL.", "01")]
	public void TheCurrentUniverseChoosesCurrencyKeyBoughtKeysAndStoreIds(FigureInfo.UniverseType universe, string sPrefix, string sStoreId)
	{
		Utils.CurrentProperty = universe;
		// Puts -1 into the private static balance before the change; after adding 10 the test
		// expects 260.
		typeof(CurrencyManager).GetField("m_iSoftMoney", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
		Assert.Equal(260, CurrencyManager.ChangeSoftMoney(10));
		// DC keeps the bare key, while MARVEL appends ".MARVEL" to it.
		Assert.Equal(260, PlayerPrefs.GetInt(universe == FigureInfo.UniverseType.DC ? "currency.soft" : "currency.soft." + universe));

		Add<StoreManager>();
		EngineHost.RunFrame();
		Assert.NotEmpty(StoreManager.Instance.GetTokenPacks());
		Assert.All(StoreManager.Instance.GetTokenPacks(), t => Assert.Contains(sStoreId, t.Id));

		var item = new StoreItemPersistant("map_a", 0, 0, "", 100f, "");
		Assert.False(item.IsBought());
		item.Bought();
		// DC marks the item under its bare id, while MARVEL prefixes "MARVEL.".
		Assert.Equal(1, PlayerPrefs.GetInt(sPrefix + "map_a"));
		Assert.True(item.IsBought());
	}
}
