using UnityEngine;

namespace UnityStandardAssets.Effects
{
    /// <summary>
    /// Scales every child particle system once at start by a single factor: size and speed by the
    /// full multiplier, lifetime by a damped one.
    /// </summary>
    public class ParticleSystemMultiplier : MonoBehaviour
    {
        public float multiplier = 1; // the main control for the particle system

        private void Start()
        {
            var systems = this.GetComponentsInChildren<ParticleSystem>();
            foreach (var system in systems)
            {
                ParticleSystem.MainModule main = system.main;
                main.startSizeMultiplier *= multiplier;
                main.startSpeedMultiplier *= multiplier;
                // Lifetime uses the midpoint between multiplier and 1, so a multiplier of 3 gives
                // lifetime times 2.
                main.startLifetimeMultiplier *= Mathf.Lerp( multiplier, 1, 0.5f ); // make the lifetime less videly varying
                // update any currently running particles
                system.Clear();
                system.Play();
            }
        }
    }
}
