/*
 * Declares Hole as a BaseItem subclass that adds no members of its own.
 */
using UnityEngine;

public class Hole : BaseItem
{

}
