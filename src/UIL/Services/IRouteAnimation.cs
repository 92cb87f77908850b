/*
 * Contract to start and to hide a route animation.
 */
namespace ProGen.UIL.Services
{
    public interface IRouteAnimation
    {
        void Animate();

        void Hide();
    }
}
