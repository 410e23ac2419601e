using System.Collections.Generic;

/// <summary>
/// Builds random perfect mazes in Maze.map's layout: [y, x], 0 a wall and 1 a path. Cells sit at
/// even x and y and the last row and column stay walls.
/// </summary>
public class MazeGenerator
{
    #region Variables
    private System.Random _random = new System.Random();
    private int[,] _directions = new int[,] { { 2, 0 }, { 0, 2 }, { -2, 0 }, { 0, -2 } };
    #endregion Variables

    #region Methods
    /// <summary>
    /// A randomized depth-first walk from cell (0, 0) carves the passage to each unvisited
    /// neighbour, so every cell, the last one included, is reached by exactly one route.
    /// </summary>
    public int[,] GenerateMaze(int size)
    {
        int[,] map = new int[size * 2, size * 2];
        var stack = new Stack<(int x, int y)>();
        map[0, 0] = 1;
        stack.Push((0, 0));

        while (stack.Count > 0)
        {
            var (x, y) = stack.Peek();
            var next = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                int nx = x + _directions[i, 0];
                int ny = y + _directions[i, 1];
                if (nx >= 0 && ny >= 0 && nx < size * 2 && ny < size * 2 && map[ny, nx] == 0)
                    next.Add(i);
            }

            if (next.Count == 0)
            {
                stack.Pop();
                continue;
            }

            int d = next[_random.Next(next.Count)];
            map[y + _directions[d, 1] / 2, x + _directions[d, 0] / 2] = 1;
            map[y + _directions[d, 1], x + _directions[d, 0]] = 1;
            stack.Push((x + _directions[d, 0], y + _directions[d, 1]));
        }

        return map;
    }
    #endregion Methods
}
