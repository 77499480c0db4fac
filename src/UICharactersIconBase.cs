/*
 * Binds a map-attached icon to a character by storing the character as the parent and following
 * its transform at its dialogue offset. Subclasses supply the icon type and may react to clicks.
 */
using UnityEngine;

public abstract class UICharactersIconBase : UIMapAttachedElement
{
	protected CharacterSystem.BaseCharacter _parent;

	public abstract PetAnimal.EatState GetIconType();

	public void AttachToBuilding(CharacterSystem.BaseCharacter character)
	{
		_parent = character;
		SetTarget(character.transform, character.dialogueOffset);
	}

	public virtual void OnIconClick()
	{
	}
}
