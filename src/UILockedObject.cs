/*
 * Base list item for lockable objects held in a pooled container. Subclasses override UpdateImage,
 * which runs when the origin is assigned, and OnIconSkinClick, which Awake wires to the button.
 * SetState toggles the active highlight and records it in IsActive.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UILockedObject : UIObject<BaseLockedObject>
{
	public Image PhotoImage;
	public TMP_Text textElement;
	public TMP_Text textElementWhenLocked;
	public GameObject LockedSprite;
	public GameObject ActiveSprite;
	public Button LockedObbjectButton;
	protected bool IsActive;
	public UIContainerWithPool<UILockedObject, BaseLockedObject> ParentContainer;

	public virtual void Awake()
	{
		LockedObbjectButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnIconSkinClick));
	}

	protected override void OnOriginSet()
	{
		UpdateImage();
	}

	public virtual void UpdateImage()
	{
	}

	public void SetState(bool active)
	{
		ActiveSprite.SetActive(active);
		IsActive = active;
	}

	public virtual void OnIconSkinClick()
	{
	}
}
