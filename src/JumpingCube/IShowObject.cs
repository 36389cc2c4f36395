/*
 * Something that appears with an animation of its own and reports when it is fully shown.
 */
namespace JumpingCube
{
    public interface IShowObject
    {
        bool IsShowed();
    }
}
