using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniFramework.Generic;

/// <summary>
/// One usable item of the stage detail: tap to take it into play, long press to read about it.
/// </summary>
[RequireComponent(typeof(Button))]
public class UsableItemController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Image icon;
    public Text count;
    public GameObject selectedMark;
    // Seconds the finger stays down before the item's description shows
    public float longPressSeconds = 0.5f;

    private StageSelectController owner;
    private UserItemInfo info;
    private bool selected;
    private float pressedTime = -1f;
    private bool described;

    void Awake()
    {
        ButtonCreator.CreateButton(GetComponent<Button>(), OnClick);
    }

    void Update()
    {
        if (pressedTime >= 0 && !described && owner != null && Time.unscaledTime - pressedTime >= longPressSeconds)
        {
            described = true;
            owner.OnLongTapItem(info, transform);
        }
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
        // The click that ends a long press neither takes nor drops the item
        if (owner == null || described)
        {
            described = false;
            return;
        }
        selected = !selected;
        selectedMark.SetActive(selected);
        owner.OnClickItem(info);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressedTime = Time.unscaledTime;
        described = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressedTime = -1f;
        if (described && owner != null)
        {
            owner.OnLongTapRelease();
        }
    }
}
