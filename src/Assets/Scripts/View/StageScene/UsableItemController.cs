using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

/// <summary>
/// One usable item of the stage detail: tap to take it into play, long press to read about it.
/// </summary>
[RequireComponent(typeof(Button))]
public class UsableItemController : MonoBehaviour
{
	public Image icon;
	public Text count;
	public GameObject selectedMark;
	// There is no pointer here: the long press and its release are two buttons
	public Button longPress;
	public Button release;

	private StageSelectController owner;
	private UserItemInfo info;
	private bool selected;

	void Awake()
	{
		ButtonCreator.CreateButton(GetComponent<Button>(), OnClick);
		longPress.onClick.AddListener(OnLongPress);
		release.onClick.AddListener(OnRelease);
	}

	/// <summary>
	/// Clears the slot
	/// </summary>
	public void Init()
	{
		owner = null;
		info = null;
		selected = false;
		selectedMark.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the item; info is null when the user has none of it
	/// </summary>
	public void SetUsableItemInfo(int itemId, UserItemInfo info, StageSelectController owner)
	{
		this.owner = owner;
		this.info = info ?? new UserItemInfo { itemId = itemId, amount = 0 };
		selected = false;
		selectedMark.SetActive(false);
		icon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemIcon(itemId);
		count.text = this.info.amount.ToString();
		GetComponent<Button>().interactable = this.info.amount > 0;
		gameObject.SetActive(true);
	}

	private void OnClick()
	{
		if (owner == null || info.amount <= 0)
		{
			return;
		}
		selected = !selected;
		selectedMark.SetActive(selected);
		owner.OnClickItem(info);
	}

	private void OnLongPress()
	{
		if (owner != null)
		{
			owner.OnLongTapItem(info, transform);
		}
	}

	private void OnRelease()
	{
		if (owner != null)
		{
			owner.OnLongTapRelease();
		}
	}
}
