/*
 * Holds one level as LevelLoader reads it: size, color chances, item layers, per-cell flags and
 * counts on a fixed grid, the bomb toss generators and the task.
 */
using System.Collections.Generic;

public class LevelFieldData
{
    public const int SIZE = 8;
    public const int COLORS = 7;

    public int Columns = SIZE;
    public int Rows = SIZE;
    public float[] Chances = new float[COLORS];

    /// <summary>
    /// Every grid is SIZE by SIZE whatever Columns and Rows say. ReadGrid fills them with the first
    /// index as the position within a text line and the second as the line.
    /// </summary>
    public ItemType[,] MainField = new ItemType[SIZE, SIZE];
    public ItemType[,] BackField = new ItemType[SIZE, SIZE];

    public bool[,] Package = new bool[SIZE, SIZE];
    public bool[,] Star = new bool[SIZE, SIZE];
    public bool[,] Oil = new bool[SIZE, SIZE];
    public bool[,] Seaweed = new bool[SIZE, SIZE];
    public bool[,] Rocks = new bool[SIZE, SIZE];
    public int[,] Aquarium = new int[SIZE, SIZE];
    public int[,] Conch = new int[SIZE, SIZE];
    public int[,] Echinus = new int[SIZE, SIZE];
    public int[,] EelNest = new int[SIZE, SIZE];
    public int[,] Crab = new int[SIZE, SIZE];
    public int[,] Eel = new int[SIZE, SIZE];
    public int[,] OctopusHP = new int[SIZE, SIZE];

    public int MaxTurtles;
    public List<BombTossGenerator> BombTossGenerators = new List<BombTossGenerator>();

    public TaskData Task = new TaskData();
}
