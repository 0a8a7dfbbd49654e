/*
 * The only member, Level1, is 0, which is also this type's default value.
 */
using UnityEngine;

public enum LevelTurorials
{
    Level1          =   0,
}
