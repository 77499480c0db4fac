using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// A picture in the cutscene window (a character portrait), made from Resources/DialogueGO by
    /// name. It shows and hides through its element animation and holds one image per sprite layer.
    /// </summary>
    public class BaseDialogueGameObject : MonoBehaviour
    {
        [Serializable]
        public class SpriteLayer
        {
            public DialogueGameObjectSpriteType spriteType;
            public Transform parent;
        }

        public UIElementBaseAnimation elementAnimation;

        [SerializeField]
        private SpriteLayer[] _spriteLayers = new SpriteLayer[0];

        private Dictionary<DialogueGameObjectSpriteType, GameObject> _images = new Dictionary<DialogueGameObjectSpriteType, GameObject>();

        /// <summary>
        /// The value is not used by Show and Hide.
        /// </summary>
        public virtual void DoAction(DialogueObjectActionType type, string actionValue)
        {
            switch (type)
            {
                case DialogueObjectActionType.Show:
                    elementAnimation.ShowElement();
                    break;
                case DialogueObjectActionType.Hide:
                    elementAnimation.HideElement();
                    break;
            }
        }

        public virtual bool IsActionPlaying()
        {
            return elementAnimation.IsAnimationPlaying();
        }

        /// <summary>
        /// Replaces the image of one layer by a copy of the prefab; the previous image of that layer
        /// is destroyed.
        /// </summary>
        public virtual void ChangeCharacterImage(DialogueGameObjectSpriteType spriteType, GameObject imagePrefab)
        {
            GameObject oldImage;
            if (_images.TryGetValue(spriteType, out oldImage) && oldImage != null)
            {
                Destroy(oldImage);
            }

            GameObject image = Instantiate(imagePrefab);
            image.transform.SetParent(GetLayerParent(spriteType), false);
            _images[spriteType] = image;
        }

        /// <summary>
        /// A layer that is not set up puts its image straight under this object.
        /// </summary>
        private Transform GetLayerParent(DialogueGameObjectSpriteType spriteType)
        {
            for (int i = 0; i < _spriteLayers.Length; i++)
            {
                if (_spriteLayers[i].spriteType == spriteType)
                {
                    return _spriteLayers[i].parent;
                }
            }

            return transform;
        }
    }
}
