/*
 * Lifebuoy colours numbered 0 and 1, unlike ItemType's LifebuoyRed at 28 and LifebuoyBlue at 29.
 */
using UnityEngine;

public enum LifebuoyType
{
    Red         = 0,
    Blue        = 1,
}
