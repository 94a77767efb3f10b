using UnityEngine;

/// <summary>
/// The star marks on the time slider of a time attack stage.
/// </summary>
public class ScoreStarsController : MonoBehaviour
{
	public RectTransform starMiddle;
	public RectTransform starBest;
	// The width of the slider's bar the marks are laid along
	public float barWidth = 400f;

	/// <summary>
	/// Places the marks where the slider stands when the time left is the threshold's percentage
	/// </summary>
	public void SetScoreStars(TimeAttackStage stage)
	{
		SetPosition(starMiddle, stage.thresholdMiddle);
		SetPosition(starBest, stage.thresholdBest);
	}

	private void SetPosition(RectTransform star, int thresholdPercent)
	{
		float rate = Mathf.Clamp01(thresholdPercent / 100f);
		star.localPosition = new Vector3((rate - 0.5f) * barWidth, star.localPosition.y, star.localPosition.z);
	}
}
