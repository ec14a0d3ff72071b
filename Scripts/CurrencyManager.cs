using UnityEngine;

/// <summary>
/// Soft currency cached for one universe at a time and stored in PlayerPrefs under a per-universe
/// key.
/// </summary>
public class CurrencyManager
{
    private const string SOFT_MONEY = "currency.soft";
    private const int OLD_MONEY_DEFAULT = 1000;
    private const int NEW_MONEY_DEFAULT = 250;

    // Don't use 0, we need to be able to verify if we've already pulled the
    // correct data for the universe or not.
    private const int NO_MONEY_FOUND = -1;

    private static FigureInfo.UniverseType currencyProperty;
    private static int m_iSoftMoney = NO_MONEY_FOUND;

    public static int GetSoftMoney()
    {
        // A cache for another universe is reloaded before being returned.
        if(m_iSoftMoney < 0 || currencyProperty != Utils.CurrentProperty)
        {
            LoadMoney();
        }

        return m_iSoftMoney;
    }

    public static int GetSoftMoney( FigureInfo.UniverseType property )
    {
        if ( m_iSoftMoney < 0 || currencyProperty != property )
        {
            LoadMoney( property );
        }

        return m_iSoftMoney;
    }

    public static int ChangeSoftMoney( int iDelta )
    {
        // Captured before the reload so the log records the universe the value was held for.
        string sUniverseAfterMoney = currencyProperty.ToString();

        if(m_iSoftMoney < 0 || currencyProperty != Utils.CurrentProperty)
        {
            LoadMoney();
        }
        int iOldMoney = m_iSoftMoney;
        m_iSoftMoney += iDelta;
        // Spending more than is held floors at 0 rather than going negative.
        if( m_iSoftMoney < 0 )
        {
            m_iSoftMoney = 0;
        }
        string sMoneyKey = SOFT_MONEY;
        // DC and NONE use the bare "currency.soft" key; other universes append ".Universe".
        if ( currencyProperty != FigureInfo.UniverseType.DC && currencyProperty != FigureInfo.UniverseType.NONE )
        {
            sMoneyKey += "." + Utils.CurrentProperty.ToString() ;
        }

        PlayerPrefs.SetInt( sMoneyKey, m_iSoftMoney );
        PlayerPrefs.Save();

        StatTracker.LogCurrencyEvent(iOldMoney, m_iSoftMoney, "CHANGED", sUniverseAfterMoney, Utils.CurrentProperty.ToString());

        return m_iSoftMoney;
    }

    private static void LoadMoney()
    {
        string sMoneyKey = SOFT_MONEY;
        int iMoneyBefore = m_iSoftMoney;
        string sBeforeUniverse = currencyProperty.ToString();

        if (Utils.CurrentProperty != FigureInfo.UniverseType.DC && Utils.CurrentProperty != FigureInfo.UniverseType.NONE)
        {
            sMoneyKey += "." + Utils.CurrentProperty.ToString();
        }

        currencyProperty = Utils.CurrentProperty;
        // -1 as the default tells "never saved" apart from a saved balance of 0.
        m_iSoftMoney = PlayerPrefs.GetInt(sMoneyKey, NO_MONEY_FOUND);

        if (m_iSoftMoney == NO_MONEY_FOUND)
        {
            // For users coming from versions before we had a Universe Currency we will detect their saved game
            // and give them more than a new player. This fixes the issue with the NEW player from having 1:1 ability
            // to move units and the EXISTING player from having extremely limited gameplay.
            int iDebugPlayerId = PlayerPrefs.GetInt("PLAYER_UNIQUE_ID", NO_MONEY_FOUND);
            // A stored player id marks an existing install, which gets 1000 instead of 250.
            if (iDebugPlayerId != NO_MONEY_FOUND)
            {
                m_iSoftMoney = OLD_MONEY_DEFAULT;
            }
            else
            {
                m_iSoftMoney = NEW_MONEY_DEFAULT;
            }

            PlayerPrefs.SetInt(sMoneyKey, m_iSoftMoney);
            PlayerPrefs.Save();
        }

        StatTracker.LogCurrencyEvent(iMoneyBefore, m_iSoftMoney, "LOAD_MONEY" , sBeforeUniverse, currencyProperty.ToString());
    }

    /// <summary>
    /// Unlike the parameterless overload, a universe with no saved balance always gets the
    /// new-player 250.
    /// </summary>
    private static void LoadMoney( FigureInfo.UniverseType property )
    {
        string sMoneyKey = SOFT_MONEY;
        int iMoneyBefore = m_iSoftMoney;
        string sBeforeUniverse = property.ToString();

        if ( property != FigureInfo.UniverseType.DC && property != FigureInfo.UniverseType.NONE )
        {
            sMoneyKey += "." + property.ToString();
        }

        currencyProperty = property;
        m_iSoftMoney = PlayerPrefs.GetInt( sMoneyKey, NO_MONEY_FOUND );

        // If they had no money, this is a new game with the new universe they have
        // switched into. Let them have the default "New" currency value.
        if (m_iSoftMoney == NO_MONEY_FOUND)
        {
            m_iSoftMoney = NEW_MONEY_DEFAULT;

            PlayerPrefs.SetInt(sMoneyKey, m_iSoftMoney);
            PlayerPrefs.Save();
        }

         StatTracker.LogCurrencyEvent(iMoneyBefore, m_iSoftMoney, "LOAD_MONEY_W_UNIVERSE", sBeforeUniverse, currencyProperty.ToString());
    }
}
