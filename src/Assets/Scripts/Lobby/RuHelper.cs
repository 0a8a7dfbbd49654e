using UnityEngine;

public static class RuHelper
{
    // The form of a word that goes with a number: one (1, 21, 31 ...), few (2-4, 22-24 ...) or many
    // (0, 5-20, 25-30 ...), e.g. 1 день, 3 дня, 5 дней.
    public static string GetDeclension(int number, string one, string few, string many)
    {
        int n = Mathf.Abs(number) % 100;
        if (n >= 11 && n <= 19)
        {
            return many;
        }
        switch (n % 10)
        {
            case 1:
                return one;
            case 2:
            case 3:
            case 4:
                return few;
            default:
                return many;
        }
    }
}
