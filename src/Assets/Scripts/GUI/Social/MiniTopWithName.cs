/*
 * Adds no members, so it behaves exactly like MiniTopController.
 */
using SocialArea;
using UnityEngine;

public class MiniTopWithName : MiniTopController
{

}
