/*
 * Base for plain objects moved by offset: Move adds the offset to Transform after passing it
 * through AffectOffset, which subclasses may override; Update is an empty hook.
 */
using UnityEngine;

namespace FishermanSimulator
{
    abstract class Entity : IUpdateable
    {
        public virtual Transform Transform { get; private set; }

        public void Move(Vector3 offset)
        {
            Transform.position += AffectOffset(offset);
        }

        public virtual void Update()
        {
            
        }

        protected virtual Vector3 AffectOffset(Vector3 offset)
        {
            return offset;
        }
    }
}
