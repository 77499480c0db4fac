/*
 * Speech bubble attached over a character on the map: sets the text, gives long lines a fixed
 * preferred width and shows a companion set of trail spots. Each frame the spots are enabled only
 * while the bubble's screen position lies within distToSpots of the character's projected
 * position.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogueBubble : UIMapAttachedElement
{
    [SerializeField]private int preferredWidth = 300;
    [SerializeField]private int dialogueTextLength = 20;
    public TMP_Text dialogueTextElement;
    public UIDialogueBubbleCharacterPoints bubbleSpots;
    public float distToSpots = 1f;

    private Transform _characterTransform;

    public void Show(CharacterSystem.BaseCharacter baseCharacterController, string text)
    {
        _characterTransform = baseCharacterController.transform;
        SetTarget(baseCharacterController.transform, baseCharacterController.dialogueOffset);
        LayoutElement layout = dialogueTextElement.GetComponent<LayoutElement>();
        dialogueTextElement.text = text;
        // Lines over 22 characters get the fixed width so they wrap; -1 lets the content decide
        // the width.
        if(text.Length > 22) {
            layout.preferredWidth = preferredWidth;    
        } else {
            layout.preferredWidth = -1;
        }
        gameObject.SetActive(true);
        bubbleSpots.Show(baseCharacterController, text);
    }

    [ContextMenu("Run")]
    public void TestBubble()
    {
        if (dialogueTextElement.text.Length > dialogueTextLength)
        {
            dialogueTextElement.GetComponent<LayoutElement>().preferredWidth = preferredWidth;
        }
        else{
            dialogueTextElement.GetComponent<LayoutElement>().preferredWidth = -1;
        }
        
    }
    public void Hide()
    {
        _characterTransform = null;
        bubbleSpots.Hide();
        gameObject.SetActive(false);
    }

    public override void Update()
    {
        base.Update();

        RectTransform rect = transform as RectTransform;

        // Without a camera the spots keep their last state.
        if (_cachedCameraController == null || _cachedCameraController.MainCamera == null)
            return;

        Vector3 characterMapPos = GetMapPosition();
        Vector3 characterScreenPos = _cachedCameraController.MainCamera.WorldToScreenPoint(characterMapPos);

        var distToSq = (rect.position- characterScreenPos).sqrMagnitude;
        // Squared distances avoid a square root; with distToSpots 1, spots show only within 1 unit
        // of the projected point.
        bool enabled = distToSq > distToSpots * distToSpots ? false : true;

        bubbleSpots.EnableSpots(enabled);
    }
}
