/*
 * Asset that bundles a chip's animation clips: one named field per standard animation, plus an
 * Animations list that pairs a string key with a further clip.
 */
using UnityEngine;
using System;

namespace Match3Engine {
    public class ChipAnimations : ScriptableObject {
        public AnimationClip AppearAnimation;
        public AnimationClip DestroyAnimation;
        public AnimationClip IdleAnimation;
        public AnimationClip FallAnimation;
        public AnimationClip FadeInAnimation;
        public AnimationClip FadeOutAnimation;
        public AnimationClip BumpDownAnimation;
        public AnimationClip LandingAnimation;
        public AnimationClip HintAnimation;
        public AnimationClip LockedAnimation;
        public AnimationClip DefeatAnimation;
        public AnimationInfo[] Animations;

        /// <summary>
        /// Serializable so Unity saves and edits the Animations array inside the asset.
        /// </summary>
        [Serializable]
        public struct AnimationInfo {
            public string        hash;
            public AnimationClip clip;
        }
    }
}
