/*
 * Base for components that follow a ScaleJuicy body. Init stores the body and this transform, then
 * calls InitComponent. Init must come before UpdateComponent, which the owner calls with its frame
 * delta.
 */
using UnityEngine;

namespace JumpingCube
{
    public abstract class UpdateByScaleJuicy : MonoBehaviour
    {
        protected ScaleJuicy scaleJuicy;
        protected Transform targetTransform;

        public void Init(ScaleJuicy scaleJuicy)
        {
            this.scaleJuicy = scaleJuicy;
            this.targetTransform = transform;
            InitComponent();
        }

        protected virtual void InitComponent()
        {
            // nothing to do
        }

        public abstract void UpdateComponent(float deltaTime);
    }
}
