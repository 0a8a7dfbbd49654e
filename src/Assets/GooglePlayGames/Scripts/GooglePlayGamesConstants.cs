// Defines a class to hold Google Play Games Services constants.
public class GooglePlayGamesConstants
{
}
