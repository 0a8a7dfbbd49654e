/*
 * Builds a new BonusPackageData on every call, so a caller may change its rewards dictionary
 * without affecting others; the price comes from UserDataHolder and the bonus counts are fixed per
 * package type.
 */
using System.Collections.Generic;

public static class BonusPackageDataHolder
{
    public static BonusPackageData GetDataForPackage(BonusPackageType type)
    {
        switch (type)
        {
            case BonusPackageType.Package1:
                return new BonusPackageData(type, UserDataHolder.GetBonusPackagePrice(type),
                    new Dictionary<BonusTypes, int> { { BonusTypes.Dolphin, 6 }, { BonusTypes.Hoop, 6 } });

            case BonusPackageType.Package2:
                return new BonusPackageData(type, UserDataHolder.GetBonusPackagePrice(type),
                    new Dictionary<BonusTypes, int> { { BonusTypes.Hoop, 5 }, { BonusTypes.Tornado, 5 } });

            // Package3 and any other value, even an undefined cast, get 7 Dolphin and 7 Tornado.
            default:
                return new BonusPackageData(type, UserDataHolder.GetBonusPackagePrice(type),
                    new Dictionary<BonusTypes, int> { { BonusTypes.Dolphin, 7 }, { BonusTypes.Tornado, 7 } });
        }
    }
}
