/*
 * Reads a Graph user object into Facebook-specific fields, then copies them onto the SocialProfile
 * properties so the profile can be used like one from any other network. The location name is
 * split on commas into city and country, and gender is mapped to a number.
 */
using JsonObject;

public class FacebookSocialProfile : SocialProfile {
    public const string TIME_FORMAT = "MM/dd/yyyy";
    public string first_name;
    public string last_name;
    public string name;
    public string id;
    public FacebookPicture picture;
    public bool installed;
    public string gender;
    public string birthday;
    public string city;
    public string country;

    public FacebookSocialProfile() {
    }

    public void ReadFromJson(JSON json) {
        name = json.ToString("name");
        id = json.ToString("id");
        installed = json.ToBoolean("installed");
        first_name = json.ToString("first_name");
        last_name = json.ToString("last_name");
        gender = json.ToString("gender");
        picture = new FacebookPicture();
        picture.ReadFromJson(json.ToJSON("picture"));
        birthday = json.ToString("birthday");
        string location = string.Empty;
        JSON locationRoot = json.ToJSON("location");
        if(locationRoot != null) {
            location =locationRoot.ToString("name");
            if(!string.IsNullOrEmpty(location)) {
                // "Paris, France" gives city Paris and country France. With three parts the middle
                // one is dropped, and a single part leaves both city and country null.
                string[] locationArray =  location.Split(',');
                if(locationArray.Length > 1) {
                    city = locationArray[0].Trim();
                    country = locationArray[locationArray.Length - 1].Trim();
                }
            }
        }
        Uid = id;
        FirstName = first_name;
        LastName = last_name;
        PictureUrl = picture.data.url;
        // female maps to 1 and male to 2; anything else, including null, maps to 0.
        Sex = gender == "female" ? 1 : gender == "male" ? 2 : 0;
        City = city;
        Country = country;
        NetworkType = SocialNetworkType.Facebook;
    }
}
