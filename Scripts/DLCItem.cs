/*
 * Row for one downloadable bundle that polls it each frame and shows ready with a full green bar,
 * downloading with a blue bar following DownloadProgress, or waiting at zero.
 */
using UnityEngine;

public class DLCItem : MonoBehaviour {
	private BundleDefinition m_bundle;
	public UILabel m_nameLabel;
	public UILabel m_statusLabel;
	public UISlider m_progressBar;
	public UISprite m_progressSprite;

	void Start() {
	}
	
	void Update() {
		if(m_bundle == null) {
			return;
		}
		
		// Downloaded is tested first, so a bundle reporting both states shows Ready.
		if(m_bundle.IsDownloaded()) {
			m_statusLabel.text = "Ready";
			m_progressBar.sliderValue = 1f;
			m_progressSprite.color = Color.green;
		}
		else if(m_bundle.IsDownloading()) {
			m_statusLabel.text = "Downloading";
			m_progressBar.sliderValue = m_bundle.DownloadProgress;
			m_progressSprite.color = Color.blue;
		}
		else { // Needs to download, but hasn't yet
			m_statusLabel.text = "Click to Download";
			m_progressBar.sliderValue = 0f;
		}
	}
	
	/// <summary>
	/// Setting the bundle also writes its name to the label.
	/// </summary>
	public BundleDefinition Bundle {
		get {
			return m_bundle;
		}
		set {
			m_bundle = value;
			m_nameLabel.text = m_bundle.Name;
		}
	}
}
