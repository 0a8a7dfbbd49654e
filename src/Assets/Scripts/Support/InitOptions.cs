/*
 * A type with only an empty constructor and no state.
 */
using UnityEngine;

public class InitOptions 
{
    public InitOptions()
    {
    }
}
