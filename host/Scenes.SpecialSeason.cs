// The scene "special_season" as the host builds it: the special season's map, reached only while a special season is open.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The special season's map. src holds no controller of its own for it (the shipped special seasons ended in
    /// 2016): the scene has the map base, BaseMapController, which puts the windows and the loading screen at the
    /// scene's points; AppController plays the special map's music on entering it.
    /// </summary>
    [Scene("special_season")]
    private static void BuildSpecialSeason()
    {
        Root("SpecialSeasonMap", typeof(BaseMapController));
    }
}
