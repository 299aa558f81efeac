/*
 * Scene controller contract with a single Init entry point.
 */
namespace Core.SceneConfigurator
{
    public interface IController
    {
        void Init();
    }
}
