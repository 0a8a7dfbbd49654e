/*
 * Fills a profile from an OK user JSON object. It keeps the uid in its own field as well, maps
 * gender text to Sex, and works out Age from a year-month-day birthday.
 */
using System;
using System.Globalization;
using JsonObject;

public class OKSocialProfle : SocialProfile
{
    private const string BIRTHDAY_FORMAT = "yyyy-MM-dd";

    public string uid;

    /// <summary>
    /// Declared with new, so it hides the base ReadFromJson and runs only when called through an
    /// OKSocialProfle reference.
    /// </summary>
    public new void ReadFromJson(JSON json)
    {
        uid = json.ToString("uid");
        Uid = uid;
        FirstName = json.ToString("first_name");
        LastName = json.ToString("last_name");
        PictureUrl = json.ToString("pic_1");
        NetworkType = SocialNetworkType.OK;

        switch (json.ToString("gender"))
        {
            case "female":
                Sex = 1;
                break;
            case "male":
                Sex = 2;
                break;
        }

        DateTime birthday;
        if (DateTime.TryParseExact(json.ToString("birthday"), BIRTHDAY_FORMAT, CultureInfo.InvariantCulture,
            DateTimeStyles.None, out birthday))
        {
            int age = DateTime.Today.Year - birthday.Year;
            if (birthday.Date > DateTime.Today.AddYears(-age))
            {
                age--;
            }
            Age = age;
        }
    }
}
