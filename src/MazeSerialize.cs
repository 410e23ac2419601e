/*
 * Converts a maze's size, mode and 2D grid to and from a JSON-friendly flat list of ints.
 */
using System.Collections.Generic;

public class MazeSerialize
{
    public int size;
    public int mode;
    public List<int> map;

    public void TransformArray(int[,] arr)
    {
        map = new List<int>();
        // foreach over a 2D array visits elements row by row, so map[y * width + x] holds element
        // [y, x].
        foreach (int i in arr)
        {
            map.Add(i);
        }
    }

    public void Serialize(ref Maze maze)
    {
        size = maze.size;
        TransformArray(maze.map);
        mode = (int)maze.mode;
    }

    public void DeSerialize(ref Maze maze)
    {
        maze.size = size;
        maze.mode = (MazeMode)mode;
        // Size 3 gives a 6 by 6 grid. map must then hold at least 36 values, which are read back
        // row by row in the order TransformArray wrote them.
        int[,] tmp = new int[size * 2, size * 2];
        int i = 0;
        int j = 0;
        while (i < size * 2)
        {
            int k = 0;
            while (k < size * 2)
            {
                tmp[i, k] = map[j];
                k++;
                j++;
            }
            i++;
        }
        maze.map = tmp;
    }
}
