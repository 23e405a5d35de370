// Stand-in for Particle Image (AssetKits.ParticleImage): a UI particle burst whose particles land after a simulated second.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AssetKits.ParticleImage
{
    public class ParticleImage : MaskableGraphic
    {
        /// <summary>Simulated seconds from Play until the particles land.</summary>
        private const float Lifetime = 1f;

        public float rateOverLifetime;
        public Transform attractorTarget;
        public UnityEvent onAnyParticleFinished = new UnityEvent();
        public UnityEvent onParticleStop = new UnityEvent();

        /// <summary>After Lifetime, raises onAnyParticleFinished once per emitted particle ((int)rateOverLifetime), then onParticleStop.</summary>
        public void Play()
        {
            StartCoroutine(Emit());
        }

        private IEnumerator Emit()
        {
            yield return new WaitForSeconds(Lifetime);
            for (int i = 0; i < (int)rateOverLifetime; i++)
            {
                onAnyParticleFinished.Invoke();
            }
            onParticleStop.Invoke();
        }
    }
}
