using UnityEngine;

/// <summary>
/// Shows one objective: name, description, reward, progress, and the skip button while it is
/// not yet completed.
/// </summary>
public class ObjectiveCard : MonoBehaviour
{
	public UILabel m_nameLabel;
	public UILabel m_descriptionLabel;
	public UILabel m_rewardLabel;
	public UILabel m_skipCostLabel;
	public UISlider m_progressBar;
	public GameObject m_skipButton;
	public GameObject m_completedMark;

	protected ObjectiveDesc m_desc;
	protected Objective m_objective;

	public ObjectiveDesc Description
	{
		get { return m_desc; }
	}

	/// <summary>
	/// A live objective: its description plus current progress.
	/// </summary>
	public void SetObjective(Objective objective)
	{
		if (objective == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		SetObjective(objective.Parameters, objective.IsCompleted);
		m_objective = objective;
		if (!objective.IsCompleted)
		{
			m_progressBar.sliderValue = objective.GetProgress();
		}
	}

	public void SetObjective(ObjectiveDesc desc, bool bCompleted)
	{
		m_desc = desc;
		m_objective = null;
		if (desc == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		NGUITools.SetActive(gameObject, true);
		m_nameLabel.text = desc.Name;
		m_descriptionLabel.text = desc.Description;
		if (desc.Reward != null)
		{
			m_rewardLabel.text = desc.Reward.DisplayName != string.Empty ? desc.Reward.DisplayName : desc.Reward.Amount + " " + desc.Reward.Type;
		}
		m_skipCostLabel.text = desc.SkipCost.ToString();
		m_progressBar.sliderValue = bCompleted ? 1f : 0f;
		PurchaseComplete(bCompleted);
	}

	/// <summary>
	/// After a skip is bought (or for a completed objective) the skip button gives way to the
	/// completed mark; a bought skip completes the card's live objective.
	/// </summary>
	public void PurchaseComplete(bool bComplete)
	{
		if (bComplete && m_objective != null && !m_objective.IsCompleted)
		{
			m_objective.AutoComplete();
		}
		NGUITools.SetActive(m_skipButton, !bComplete);
		NGUITools.SetActive(m_completedMark, bComplete);
	}
}
