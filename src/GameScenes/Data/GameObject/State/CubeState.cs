/*
 * Holds only a private CubeStatus enum and an empty constructor; nothing outside can use it.
 */
namespace GameScenes.Data.GameObject.State
{
    public class CubeState
    {
        private enum CubeStatus
        {
            Idle = 0,
            Jump,
            Happy
        }
        public CubeState()
        {
           
        }
    }
}
