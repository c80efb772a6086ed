namespace Thrust
{
    public class Particle
    {
        public class Emitter
        {
            public void SetPos(Microsoft.Xna.Framework.Vector3 position)
            {
            }
        }

        public Emitter AddEmitter(string name)
        {
            return new Emitter();
        }
    }
}
