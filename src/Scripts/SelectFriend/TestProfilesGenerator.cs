/*
 * Builds count test profiles with ids "test0" upward and last names "Friend 1" upward; the other
 * fields keep their defaults.
 */
using System.Collections.Generic;

public static class TestProfilesGenerator
{
    public static List<SocialProfile> GetSocialProfiles(int count)
    {
        List<SocialProfile> profiles = new List<SocialProfile>(count);
        for (int i = 0; i < count; i++)
        {
            SocialProfile profile = new SocialProfile();
            profile.Uid = "test" + i;
            profile.FirstName = "Test";
            profile.LastName = "Friend " + (i + 1);
            profiles.Add(profile);
        }
        return profiles;
    }
}
