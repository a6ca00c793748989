/// <summary>
/// Holds a cell's wall flags plus one user value per side.
/// </summary>
public class WallData<T>
{
    public Wall.Dir Walls;
    public T[] UserData = new T[4];

    public void SetUserData(Wall.Dir wall, T userData)
    {
        UserData[Wall.DirToIndex(wall)] = userData;
    }
}
