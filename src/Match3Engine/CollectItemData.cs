/*
 * Plain data holder for one collected item: its id, transform, start position, punch direction, an
 * object factory and two flags.
 */
using System;
using UnityEngine;

namespace Match3Engine {
    public class CollectItemData {
        public int                 id;
        public Transform           item;
        public Vector3             bornPos;
        public Vector3             punchDir;
        public Func<GameObject>    objGenerator;
        public bool                manual;
        public bool                simple;
    }
}
