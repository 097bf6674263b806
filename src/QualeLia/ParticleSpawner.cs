/*
 * A Spawner whose spawned entities carry a SimpleParticle placed at its position, with the
 * particle's X speed turned by Facing and its lifetime taken from ParticleLifeSpan.
 */
using Nez;
using GalnoLio;

namespace QualeLia
{
    public class ParticleSpawner : Spawner
    {
        public float ParticleLifeSpan = 6f;

        protected override void OnInit()
        {
            // Spawning starts immediately with Facing 1, so particles keep the X speed
            // SimpleParticle gives them.
            spawnAtStart = true;
            SpawnDuring = 6;
            Facing = 1;
        }

        protected override void OnAdd()
        {

        }

        public override Entity SpawnEntity()
        {
            return CreateSinParticle();
        }

        private Entity CreateSinParticle()
        {
            var entity = Core.Scene.CreateEntity("particle", Transform.Position);
            var sp = new SimpleParticle();
            sp.SpeedX *= Facing;
            sp.LifeSpan = ParticleLifeSpan;
            entity.AddComponent(sp);
            
            return entity;
        }
    }
}
