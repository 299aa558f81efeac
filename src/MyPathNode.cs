/// <summary>
/// One cell of a path grid. A wall blocks walking unless isWalkable marks it as one that can be
/// walked over anyway (flat decor).
/// </summary>
public class MyPathNode
{
    public int X;
    public int Y;
    public bool IsWall;
    public bool isWalkable;

    public MyPathNode()
    {
    }

    public MyPathNode(int x, int y)
    {
        X = x;
        Y = y;
    }

    public bool CanWalk
    {
        get { return !IsWall || isWalkable; }
    }
}
