/*
 * Base for drawable objects; CleanUp marks an object as disposed.
 */
namespace MidBossClassic.Render
{
    public abstract class Renderable
    {
        public bool IsDisposed = false;
        public abstract void Render(ISurface screen);
        public virtual void CleanUp()
        {
            IsDisposed = true;
        }
    }
}
