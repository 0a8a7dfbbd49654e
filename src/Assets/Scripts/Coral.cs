/*
 * A board item with no members of its own; BaseItem's defaults apply.
 */
using UnityEngine;

public class Coral : BaseItem
{

}
