// The offer buttons of the scene "map" as the host builds them: Smile Festival 2016, Autumn 2016 and Valentine's Day 2017, each showing itself while its offer runs.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The map's offer buttons "SmileFestival2016Button", "Autumn2016Button" (its icon and timer text are the blanks of
    /// its fields) and "ValentinesDay2017Button": each button checks once a second whether its offer runs, hides itself
    /// when not, and opens its offer window when tapped.
    /// </summary>
    [Scene("map", Order = 1)]
    private static void BuildMapOffers()
    {
        GameObject offers = Root("MapOffers");
        tk2dUIItem smile = Button(offers, "SmileFestival2016Button", typeof(SmileFestival2016OfferMapButton));
        Set(smile.GetComponent<SmileFestival2016OfferMapButton>(), "_button", smile);
        tk2dUIItem autumn = Button(offers, "Autumn2016Button", typeof(Autumn2016OfferMapButton));
        Set(autumn.GetComponent<Autumn2016OfferMapButton>(), "_button", autumn);
        Button(offers, "ValentinesDay2017Button", typeof(ValentinesDay2017Button));
    }
}
