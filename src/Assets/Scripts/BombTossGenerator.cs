/*
 * Settings of one spot that tosses bombs onto the field: its cell, how often and how many, and the
 * bomb types with their paired moves.
 */
using UnityEngine;

[System.Serializable]
public class BombTossGenerator
{
    public int I;
    public int J;
    public int Period = 1;
    public int MaxBombs = 1;
    public ItemType[] Types;
    public int[] Moves;

    public ItemCoords GetPos()
    {
        return new ItemCoords(I, J);
    }

    // Tosses on every Period-th move while fewer than MaxBombs are on the field.
    public bool CanGenerate(int bombsOnField, int usedMoves)
    {
        // A Period below 1 counts as 1. With Period 3, a toss is allowed at moves 0, 3, 6 and so
        // on.
        return bombsOnField < MaxBombs && usedMoves % Mathf.Max(Period, 1) == 0;
    }

    public ItemType GetRandomizedType()
    {
        return Types[Random.Range(0, Types.Length)];
    }

    public int getMoves(ItemType type)
    {
        // A type missing from Types gives index -1, and the array access throws.
        return Moves[System.Array.IndexOf(Types, type)];
    }
}
