/*
 * Turns a JSON reply whose "response" field is an array of profile objects into SocialProfile
 * entries tagged with the VK network, one per element and in the same order.
 */
using System;
using System.Globalization;
using JsonObject;

public class VKPesonResponce
{
    private const string BIRTHDAY_FORMAT = "d.M.yyyy";

    public SocialProfile[] response;

    public void ReadFromJson(JSON json)
    {
        JSON[] profiles = json.ToArray<JSON>("response");
        response = new SocialProfile[profiles.Length];
        for (int i = 0; i < profiles.Length; i++)
        {
            response[i] = ReadProfile(profiles[i]);
        }
    }

    private static SocialProfile ReadProfile(JSON json)
    {
        SocialProfile profile = new SocialProfile();
        profile.Uid = json.ToString("id");
        profile.FirstName = json.ToString("first_name");
        profile.LastName = json.ToString("last_name");
        profile.PictureUrl = json.ToString("photo_medium");
        profile.Sex = json.ToInt("sex");
        // City and country are nested objects, and only their "title" text is kept.
        profile.City = json.ToJSON("city").ToString("title");
        profile.Country = json.ToJSON("country").ToString("title");
        profile.NetworkType = SocialNetworkType.VK;

        //дата рождения без года не даёт возраст
        DateTime birthday;
        // Only a string with day, month and year matches BIRTHDAY_FORMAT; one with just day and
        // month fails, and Age keeps its default.
        if (DateTime.TryParseExact(json.ToString("bdate"), BIRTHDAY_FORMAT, CultureInfo.InvariantCulture,
            DateTimeStyles.None, out birthday))
        {
            int age = DateTime.Today.Year - birthday.Year;
            // Takes off one year if this year's birthday is still ahead. For example, someone born
            // in December and checked in June 24 years later starts at 24; the birthday is later
            // than today moved back 24 years, so the age becomes 23.
            if (birthday.Date > DateTime.Today.AddYears(-age))
            {
                age--;
            }
            profile.Age = age;
        }
        return profile;
    }
}
