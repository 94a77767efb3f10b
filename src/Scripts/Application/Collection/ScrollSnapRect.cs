using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A paged scroll view: one page per rarity of the collection, moved page by page.
/// </summary>
public class ScrollSnapRect : MonoBehaviour
{
	public Transform content;
	public Button nextButton;
	public Button prevButton;
	public float pageWidth = 720f;
	public float moveDuration = 0.25f;

	private Action<int> onPageChanged;
	private int pageCount;
	private int currentPage;

	void Awake()
	{
		ButtonCreator.CreateButton(nextButton, () => SetPage(currentPage + 1));
		ButtonCreator.CreateButton(prevButton, () => SetPage(currentPage - 1));
	}

	/// <summary>
	/// Starts at the first page; onPageChanged gets the page index at start and on each change
	/// </summary>
	public void Initiate(Action<int> onPageChanged)
	{
		this.onPageChanged = onPageChanged;
		// The pages are the content's children
		pageCount = content.childCount;
		currentPage = -1;
		SetPage(0);
	}

	private void SetPage(int page)
	{
		page = Math.Max(0, Math.Min(page, pageCount - 1));
		if (page == currentPage)
		{
			return;
		}
		currentPage = page;
		prevButton.gameObject.SetActive(currentPage > 0);
		nextButton.gameObject.SetActive(currentPage < pageCount - 1);
		content.DOLocalMoveX(-currentPage * pageWidth, moveDuration);
		if (onPageChanged != null)
		{
			onPageChanged(currentPage);
		}
	}
}
