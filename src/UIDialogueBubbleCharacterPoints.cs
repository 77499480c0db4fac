/*
 * Map-attached marker that follows a character's dialogue offset alongside the bubble and turns
 * its spots object on or off on request.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

public class UIDialogueBubbleCharacterPoints : UIMapAttachedElement
{
    public GameObject Spots;
    private Transform _character;

    public void Show(CharacterSystem.BaseCharacter baseCharacterController, string text)
    {
        _character = baseCharacterController.transform;
        SetTarget(baseCharacterController.transform, baseCharacterController.dialogueOffset);
        gameObject.SetActive(true);
    }

    [ContextMenu("Run")]
    public void TestBubble()
    {

    }
    public void Hide()
    {
        _character = null;
        gameObject.SetActive(false);
    }

    public void EnableSpots(bool value)
    {
        // Skips SetActive when spots are missing or already in the requested state, since the
        // bubble calls this every frame.
        if ((Spots == null)||(Spots.activeInHierarchy == value))
        {
            return;
        }
        Spots.SetActive(value);
    }

}
