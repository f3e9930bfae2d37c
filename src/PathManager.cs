/*
 * Finds a shortest four-way path between two cells of the game board, using a Dijkstra search
 * where every step costs 1. All search state lives in static fields shared by every call:
 * `distances` and `previouses` are indexed by cell, `nodeArray` holds unvisited cells and
 * `closedArray` holds visited ones. `FindPathArray` resets this state through `InitPath`,
 * repeatedly takes the nearest unvisited cell with `ExtraMin` and relaxes its neighbours with
 * `ExpandNode`. It then walks `previouses` back from the end cell. `InitPath` must run before
 * `GetIndex` or `IndexToCellPos` so that `m_cols` matches the board.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathManager
{
    /// <summary>
    /// Unvisited cell indices, filled in column-major order, so `ExtraMin` breaks ties toward lower
    /// columns.
    /// </summary>
    public static List<int> nodeArray = new List<int>();
    public static List<int> closedArray = new List<int>();
    /// <summary>
    /// Best known step count from the start cell to each cell; unreached cells stay at `INF_DIST`.
    /// </summary>
    public static int[] distances;
    /// <summary>
    /// Predecessor cell on the best path found so far, or -1 when the cell has none.
    /// </summary>
    public static int[] previouses;
    public static readonly int INF_DIST = 1000;
    public static int m_cols = 7;
    public static int m_rows = 7;

    /// <summary>
    /// Sizes both arrays to cols*rows, so a board larger than before gets fresh arrays instead of
    /// overrunning old ones.
    /// </summary>
    public static void InitPath(int cols, int rows)
    {
        distances = new int[cols * rows];
        previouses = new int[cols * rows];
        for (int i = 0; i < cols * rows; i++)
        {
            distances[i] = INF_DIST;
            previouses[i] = -1;
        }

        m_cols = cols;
        m_rows = rows;
    }

    /// <summary>
    /// Row-major index: col 3, row 2 on a 7-column board gives 3 + 2*7 = 17.
    /// </summary>
    public static int GetIndex(int col, int row)
    {
        return col + row * m_cols;
    }

    /// <summary>
    /// Inverse of `GetIndex`: 17 on 7 columns gives col 17%7 = 3, row 17/7 = 2.
    /// </summary>
    public static void IndexToCellPos(int index, out int col, out int row)
    {
        col = index % m_cols;
        row = index / m_cols;
    }

    public static int[] FindPathArray(int startcol, int startrow, int endcol, int endrow, bool noLimit)
    {
        int curIndex = 0;         //initial
        Util.Log(startcol + "," + startrow + "," + endcol + "," + endrow);
        // A path to the start cell itself is reported as null, the same result as an unreachable
        // target.
        if (startcol == endcol && startrow == endrow)
        {
            return null;
        }

        InitPath(GamePlaySetting.gameBoard.cols, GamePlaySetting.gameBoard.rows);
        distances[GetIndex(startcol, startrow)] = 0;        //initial node-set

        closedArray.Clear();
        nodeArray.Clear();
        for (int col = 0; col < m_cols; col++)
        {
            for (int row = 0; row < m_rows; row++)
            {
                nodeArray.Add(GetIndex(col, row));
            }
        }

        while (nodeArray.Count > 0)
        {
            curIndex = ExtraMin();

            closedArray.Add(curIndex);

            // Stopping here is safe because the popped cell already holds its final minimum
            // distance.
            if (curIndex == GetIndex(endcol, endrow)) break;

            ExpandNode(curIndex, noLimit);
        }

        int pathIndex = GetIndex(endcol, endrow);

        List<int> path = new List<int>();

        // An end cell that was never relaxed has no predecessor, meaning it is unreachable.
        if (previouses[pathIndex] == -1)
        {
            Util.Log("return null");
            return null;
        }

        path.Insert(0, pathIndex);
        // Stops before adding the start cell, so the result holds every step after the start,
        // ending at the target. For (0,0) to (2,0) on 7 columns, the path goes [2], then [1,2];
        // the predecessor of 1 is 0, the start, so [1,2] is returned.
        while (previouses[pathIndex] != -1 && previouses[pathIndex] != GetIndex(startcol, startrow))
        {
            pathIndex = previouses[pathIndex];
            path.Insert(0, pathIndex);
        }

        return path.ToArray();
    }

    public static int ExtraMin()
    {
        // Starts one above `INF_DIST`, so unreached cells can still be picked; expanding them
        // changes nothing, because 1000 > 1001 fails in `ExpandNode`.
        int minValue = INF_DIST + 1;
        int minIndex = -1;

        foreach (int index in nodeArray)
        {
            if (!IsInClosedArray(index))
            {
                // Strict comparison keeps the first cell found among equal distances.
                if (minValue > distances[index])
                {
                    minValue = distances[index];
                    minIndex = index;
                }
            }
        }

        // Taking the cell out of `nodeArray` lets the outer `while` loop end after each cell has
        // been visited once.
        if (minIndex != -1)
            RemoveFromNode(minIndex);

        return minIndex;
    }

    public static bool IsInClosedArray(int nodeIndex)
    {
        foreach (int exist in closedArray)
        {
            if (exist == nodeIndex) return true;
        }

        return false;
    }

    public static void RemoveFromNode(int nodeIndex)
    {
        for (int i = 0; i < nodeArray.Count; i++)
        {
            if (nodeArray[i] == nodeIndex)
            {
                nodeArray.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// The parameter receives FindPathArray's noLimit. Passing true lets
    /// the search step into cells regardless of IsPassThroughCell.
    /// </summary>
    public static void ExpandNode(int index, bool noLimit)
    {
        // Each of the four neighbour blocks relaxes a cell only when going through this cell makes
        // it strictly shorter by one step. The first cell to reach a neighbour at a given distance
        // therefore stays its predecessor.
        int col, row;
        IndexToCellPos(index, out col, out row);

        if (col - 1 >= 0)
        {
            if (GamePlaySetting.gameBoard.IsPassThroughCell(col - 1, row) || noLimit)
            {
                if (distances[GetIndex(col - 1, row)] > distances[GetIndex(col, row)] + 1)
                {
                    distances[GetIndex(col - 1, row)] = distances[GetIndex(col, row)] + 1;
                    previouses[GetIndex(col - 1, row)] = index;
                }
            }
        }

        if (col + 1 < GamePlaySetting.gameBoard.cols)
        {
            if (GamePlaySetting.gameBoard.IsPassThroughCell(col + 1, row) || noLimit)
            {
                if (distances[GetIndex(col + 1, row)] > distances[GetIndex(col, row)] + 1)
                {
                    distances[GetIndex(col + 1, row)] = distances[GetIndex(col, row)] + 1;
                    previouses[GetIndex(col + 1, row)] = index;
                }
            }
        }

        if (row - 1 >= 0)
        {
            if (GamePlaySetting.gameBoard.IsPassThroughCell(col, row - 1) || noLimit)
            {
                if (distances[GetIndex(col, row - 1)] > distances[GetIndex(col, row)] + 1)
                {
                    distances[GetIndex(col, row - 1)] = distances[GetIndex(col, row)] + 1;
                    previouses[GetIndex(col, row - 1)] = index;
                }
            }
        }

        if (row + 1 < GamePlaySetting.gameBoard.rows)
        {
            if (GamePlaySetting.gameBoard.IsPassThroughCell(col, row + 1) || noLimit)
            {
                if (distances[GetIndex(col, row + 1)] > distances[GetIndex(col, row)] + 1)
                {
                    distances[GetIndex(col, row + 1)] = distances[GetIndex(col, row)] + 1;
                    previouses[GetIndex(col, row + 1)] = index;
                }
            }
        }
    }
}
