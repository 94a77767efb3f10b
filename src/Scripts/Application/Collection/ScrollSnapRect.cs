using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniFramework.Generic;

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
		// The pages are the content's children, else one per chef rarity
		pageCount = content.childCount > 0 ? content.childCount
			: SingletonMonoBehaviour<MasterDataManager>.Instance.GetChefInfos().chefInfos.Select(o => o.rarity).Distinct().Count();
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
