/*
 * On each physics step, pulls every particle of the chosen systems toward a point near the origin,
 * flattens them onto z 0.01, and ends any particle that lands within one unit of that point. An
 * empty list is filled once with every particle system in the scene.
 */
using UnityEngine;

public class ParticleMagnet : MonoBehaviour {
    public ParticleSystem[] particleSystemsToAffect;
    public float maxSpeed = 10f;
    public void FixedUpdate() {
        if (particleSystemsToAffect.Length == 0) {
            particleSystemsToAffect = (ParticleSystem[])FindObjectsOfType(typeof(ParticleSystem));
            if (particleSystemsToAffect.Length == 0)
                return;
        }

        Vector3 targetPos = new Vector3(0f, 0f, 0.01f);

        const float z = 0.01f;

        for (int i = 0; i < particleSystemsToAffect.Length; i++) {
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystemsToAffect[i].particleCount];
            particleSystemsToAffect[i].GetParticles(particles);

            for (int ii = 0; ii < particles.Length; ii++) {

                Vector3 pos = particles[ii].position;
                pos.z = z;

                // maxSpeed is a distance per physics step, not per second, because it is not
                // scaled by the step time.
                pos = Vector3.MoveTowards(pos, targetPos, maxSpeed);

                particles[ii].position = pos;

                if ((pos - targetPos).sqrMagnitude < 1f)
                    particles[ii].lifetime = 0f;
            }
            particleSystemsToAffect[i].SetParticles(particles, particles.Length);
        }
    }
}
