using UnityEngine;

/// <summary>
/// Action tokens of one figure. Each action (attack, power, being stunned) puts a token on the
/// figure; a token wears off TOKEN_TIME seconds later. A figure holding its maximum number of
/// tokens (FigureBase.m_iMaxTokens) has to wait before it acts again.
/// </summary>
public class ActionTokenManager
{
	public const int MAX_TOKENS = 2;
	public const float TOKEN_TIME = 1.5f;

	private FigureBase m_owner;
	private float[] m_fTokenTimers = new float[MAX_TOKENS];
	private int m_iTokens = 0;

	public ActionTokenManager(FigureBase owner)
	{
		m_owner = owner;
	}

	// bRestartTimers: acting again also restarts the tokens already held, so they do not wear
	// off while the figure keeps acting.
	public void AddToken(bool bRestartTimers)
	{
		if (bRestartTimers)
		{
			for (int i = 0; i < m_iTokens; i++)
			{
				m_fTokenTimers[i] = TOKEN_TIME;
			}
		}
		if (m_iTokens < MAX_TOKENS)
		{
			m_fTokenTimers[m_iTokens++] = TOKEN_TIME;
		}
	}

	public void UpdateTokenTimers(float fDeltaTime)
	{
		if (m_owner != null)
		{
			fDeltaTime = m_owner.AdjustCooldownDelta(fDeltaTime);
		}
		// Only the oldest token wears off; the next one starts after it.
		if (m_iTokens > 0)
		{
			m_fTokenTimers[0] -= fDeltaTime;
			if (m_fTokenTimers[0] <= 0)
			{
				for (int i = 1; i < m_iTokens; i++)
				{
					m_fTokenTimers[i - 1] = m_fTokenTimers[i];
				}
				m_iTokens--;
			}
		}
	}

	public bool IsFull(int iMaxTokens)
	{
		return m_iTokens >= Mathf.Clamp(iMaxTokens, 1, MAX_TOKENS);
	}

	// Time left on token i as 0..1 (0 when the token is not held).
	public float GetTokenRatio(int i)
	{
		return i < m_iTokens ? Mathf.Clamp01(m_fTokenTimers[i] / TOKEN_TIME) : 0f;
	}

	public void Clear()
	{
		m_iTokens = 0;
	}
}
