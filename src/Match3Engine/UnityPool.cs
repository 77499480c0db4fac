/*
 * Pool of Unity objects kept under one container transform. With activePool false the container is
 * deactivated, so pooled objects are hidden through their parent. With true the container stays
 * active, and each object is switched off on return and on when taken out. Every created object
 * gets a DespawnAction that returns it to this pool.
 */
using UnityEngine;
using System;

namespace Match3Engine {
    public class BasePool {}

    public sealed class UnityPool<T> : Pool<T> where T : UnityEngine.Object, IUnityPoolable {
        private readonly Transform _parent;
        private readonly bool _ownParent;
        private readonly bool _active;

        /// <summary>
        /// A non-empty name creates an owned child container, which Clear destroys; an empty name
        /// uses parent itself, which must not be null.
        /// </summary>
        public UnityPool(Func<T> objGenerator, Transform parent, string name, bool activePool=false) : base(objGenerator) {
            if ( string.IsNullOrEmpty(name) ) {
                _parent = parent;
            } else {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                _parent = go.transform;
                _ownParent = true;
            }
            _active = activePool;
            _parent.gameObject.SetActive(_active);
        }

        /// <summary>
        /// Nothing here moves the object out of the container, so with an inactive container it
        /// stays hidden until the caller reparents it.
        /// </summary>
        public override T GetObject() {
            var obj = base.GetObject();
            if ( _active ) {
                obj.gameObject.SetActive(true);
            }
            obj.OnPoolExit();

            return obj;
        }

        public override void PutObject(T item) {
            if ( _active ) {
                item.gameObject.SetActive(false);
            }
            item.gameObject.transform.SetParent(_parent);
            base.PutObject(item);
            item.OnPoolEnter();
        }

        public override T CreateObject() {
            var obj = base.CreateObject();
            if ( _active ) {
                obj.gameObject.SetActive(false);
            }
            obj.gameObject.transform.SetParent(_parent);
            obj.DespawnAction = () => {
                PutObject(obj);
            };

            return obj;
        }

        public void Cache(int count) {
            for ( int i = 0; i < count; i++ ) {
                PutObject(CreateObject());
            }
        }

        public override void Clear() {
            foreach ( var obj in GetObjectReferences() ) {
                UnityEngine.Object.Destroy(obj.gameObject);
            }
            base.Clear();

            if ( _ownParent ) {
                UnityEngine.Object.Destroy(_parent.gameObject);
            }
        }
    }
}
