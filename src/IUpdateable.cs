/*
 * Declares a single parameterless Update method, implemented by Entity.
 */
namespace FishermanSimulator
{
    interface IUpdateable
    {
        void Update();
    }
}
