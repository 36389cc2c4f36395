/*
 * Base for components that drive a visual property from one of eight audio frequency bands each
 * frame the object is rendered. The subclass stores its starting state once in SaveInitData and
 * then maps the band value onto it in PerformWithValue. With waitForShow, both steps wait until
 * the IShowObject on the same GameObject reports it is showing.
 */
using UnityEngine;

namespace JumpingCube
{
    public abstract class BandAnimationBase : MonoBehaviour
    {
        public AudioVisualizer.FreqBandProvider freqBandProvider;
        /// <summary>
        /// Index into the provider's eight-entry band arrays.
        /// </summary>
        [Range(0, 7)] public int band;
        /// <summary>
        /// Chooses the provider's buffered band values over the raw ones.
        /// </summary>
        public bool useBuffer;
        public bool waitForShow;

        protected abstract void SaveInitData();
        protected abstract void PerformWithValue(float bandValue);

        protected IShowObject showObject = null;
        bool didInitData = false;

        /// <summary>
        /// Without an IShowObject, or without waitForShow, the starting state is saved right away;
        /// otherwise saving waits until the object is shown.
        /// </summary>
        public virtual void Start()
        {
            showObject = GetComponent<IShowObject>();
            if (showObject == null || !waitForShow)
            {
                didInitData = true;
                SaveInitData();
            }
        }

        /// <summary>
        /// Unity calls this once per camera that renders the object, so the effect only updates
        /// while the object is visible. The late save of the starting state must come first, so
        /// PerformWithValue never runs on unsaved data.
        /// </summary>
        protected virtual void OnWillRenderObject()
        {
            if (showObject != null && showObject.IsShowed() && !didInitData)
            {
                didInitData = true;
                SaveInitData();
            }

            if (freqBandProvider == null || !freqBandProvider.IsPlaying())
            {
                return;
            }

            if (showObject == null || !waitForShow)
            {
                PerformWithValue(useBuffer ? freqBandProvider.audioBandBuffer8[band] : freqBandProvider.audioBand8[band]);
            }
            else if (showObject.IsShowed())
            {
                PerformWithValue(useBuffer ? freqBandProvider.audioBandBuffer8[band] : freqBandProvider.audioBand8[band]);
            }

        }
    }
}
