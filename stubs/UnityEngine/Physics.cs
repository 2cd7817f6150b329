// Stand-in for the Unity engine's physics in its plainest form: axis-aligned box colliders, a
// CharacterController that lands on solid boxes and sends trigger enter and exit messages, and
// Physics2D.Raycast as a point test on 2D boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Collider : Component {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal Vector3 min { get { return transform.position + center - size / 2f; } }
        internal Vector3 max { get { return transform.position + center + size / 2f; } }
        internal bool Overlaps(Collider o) {
            Vector3 a = min, b = max, c = o.min, d = o.max;
            return a.x < d.x && b.x > c.x && a.y < d.y && b.y > c.y && a.z < d.z && b.z > c.z;
        }
        internal bool live { get { return gameObject.inScene && gameObject.activeInHierarchy; } }
    }
    public class BoxCollider : Collider { }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider {
        public bool isGrounded { get; private set; }
        HashSet<Collider> inside = new HashSet<Collider>();

        /// <summary>Moves by motion an axis at a time; an axis that would end inside a solid box is
        /// not taken. Then the trigger boxes entered and left are told, and so is this object.</summary>
        public CollisionFlags Move(Vector3 motion) {
            CollisionFlags flags = CollisionFlags.None;
            List<Collider> all = Object.FindObjectsOfType<Collider>().Where(c => c != this).ToList();
            for (int axis = 0; axis < 3; axis++) {
                Vector3 step = new Vector3(axis == 0 ? motion.x : 0, axis == 1 ? motion.y : 0, axis == 2 ? motion.z : 0);
                transform.position += step;
                if (all.Any(c => !c.isTrigger && Overlaps(c))) {
                    transform.position -= step;
                    flags |= axis != 1 ? CollisionFlags.Sides : motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                }
            }
            isGrounded = (flags & CollisionFlags.Below) != 0;
            HashSet<Collider> now = new HashSet<Collider>(all.Where(c => c.isTrigger && c.live && Overlaps(c)));
            foreach (Collider c in now.Where(c => !inside.Contains(c)).ToList()) Tell("OnTriggerEnter", c);
            foreach (Collider c in inside.Where(c => !now.Contains(c)).ToList()) if (c) Tell("OnTriggerExit", c);
            inside = now;
            return flags;
        }
        void Tell(string message, Collider trigger) {
            trigger.gameObject.SendMessage(message, this);
            if (gameObject.inScene) gameObject.SendMessage(message, trigger);
        }
    }

    public class BoxCollider2D : Component {
        public Vector2 size = new Vector2(1, 1);
    }
    public struct RaycastHit2D {
        public BoxCollider2D collider;
    }
    public static class Physics2D {
        /// <summary>With a zero direction, the 2D box (turned with its object) that holds point.</summary>
        public static RaycastHit2D Raycast(Vector2 point, Vector2 direction) {
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>()) {
                Vector3 local = Quaternion.Inverse(box.transform.rotation) * ((Vector3)point - box.transform.position);
                if (Mathf.Abs(local.x) <= box.size.x / 2 && Mathf.Abs(local.y) <= box.size.y / 2)
                    return new RaycastHit2D { collider = box };
            }
            return new RaycastHit2D();
        }
    }
}
