using System.Reflection;
using UnityEngine;
using Xunit;

// Issue 5: the tile grid (2.5-unit tiles from the world origin) and the universe that picks the
// currency key, the bought-item keys and the store ids.
public class UtilsTests : GameTest
{
	[Fact]
	public void TilesFloorFromTheOriginAndADiagonalStepCountsAsOne()
	{
		int iX, iZ;
		Utils.GetTileIndexes(new Vector3(3f, 0f, -0.1f), out iX, out iZ);
		Assert.Equal(new[] { 1, -1 }, new[] { iX, iZ });
		Assert.Equal(new Vector3(3.75f, 7f, -1.25f), Utils.GetTileCenterPosition(new Vector3(3f, 7f, -0.1f)));
		Assert.Equal(new Vector3(6.25f, 0f, -1.25f), Utils.GetTilePosition(2, -1, false));
		Assert.Equal(Utils.GetTileCenterIndex(new Vector3(1f, 0f, 1f)), Utils.GetTileCenterIndex(new Vector3(2.4f, 0f, 2.4f)));
		Assert.NotEqual(Utils.GetTileCenterIndex(new Vector3(1f, 0f, 1f)), Utils.GetTileCenterIndex(new Vector3(-1f, 0f, 1f)));

		Assert.Equal(2, Utils.GridDistanceBetween(new Vector3(1f, 0f, 1f), new Vector3(6f, 0f, 3.8f)));
		Assert.True(Utils.ArePointsAdjacent(new Vector3(1f, 0f, 1f), new Vector3(3.7f, 0f, 3.7f)));
		Assert.False(Utils.ArePointsAdjacent(new Vector3(1f, 0f, 1f), new Vector3(3.7f, 3f, 3.7f)));

		// The eight neighbours go round the tile: each is one step from the next.
		AdjacentTile[] ring = Utils.AdjacentTiles;
		Assert.Equal(8, ring.Length);
		for (int i = 0; i < 8; i++)
		{
			AdjacentTile a = ring[i], b = ring[(i + 1) % 8];
			Assert.Equal(1, Mathf.Abs(a.iDiffX - b.iDiffX) + Mathf.Abs(a.iDiffZ - b.iDiffZ));
		}
	}

	[Theory]
	[InlineData(FigureInfo.UniverseType.DC, "", "02")]
	[InlineData(FigureInfo.UniverseType.MARVEL, "MARVEL.", "01")]
	public void TheCurrentUniverseChoosesCurrencyKeyBoughtKeysAndStoreIds(FigureInfo.UniverseType universe, string sPrefix, string sStoreId)
	{
		Utils.CurrentProperty = universe;
		typeof(CurrencyManager).GetField("m_iSoftMoney", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
		Assert.Equal(260, CurrencyManager.ChangeSoftMoney(10));
		Assert.Equal(260, PlayerPrefs.GetInt(universe == FigureInfo.UniverseType.DC ? "currency.soft" : "currency.soft." + universe));

		Add<StoreManager>();
		EngineHost.RunFrame();
		Assert.NotEmpty(StoreManager.Instance.GetTokenPacks());
		Assert.All(StoreManager.Instance.GetTokenPacks(), t => Assert.Contains(sStoreId, t.Id));

		var item = new StoreItemPersistant("map_a", 0, 0, "", 100f, "");
		Assert.False(item.IsBought());
		item.Bought();
		Assert.Equal(1, PlayerPrefs.GetInt(sPrefix + "map_a"));
		Assert.True(item.IsBought());
	}
}
