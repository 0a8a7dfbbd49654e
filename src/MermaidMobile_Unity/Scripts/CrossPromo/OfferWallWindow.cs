/*
 * Builds the offer wall dialog. Init sorts the banners, instantiates one prefab per banner and
 * lays them out in rows, then sends a view event plus a show event for each banner that asks for
 * one. Banners run left to right and wrap to a new row when the next right edge would pass
 * _windowWidth. The background grows by each row's height while the root shifts to keep the
 * content centred. Layout state lives in fields that are never reset, so Init should run once per
 * window instance.
 */
using System.Collections.Generic;
using UnityEngine;


public class OfferWallWindow : WindowWithClose
{
    [SerializeField]
    private GameObject[] _bannerPrefabs;
    [SerializeField]
    private Vector2 _bannerOffset = new Vector2(10, 36);
    [SerializeField]
    private Transform _bannersParent;
    [SerializeField]
    private tk2dSlicedSprite _background;
    [SerializeField]
    private Transform _root;
    /// <summary>
    /// Ширина ектОфферЗоны
    /// </summary>
    [SerializeField]
    private float _windowWidth = 520;

    private Vector3 _currentBannerPosition;
    private float _defaultBackgroundSize;
    private float _verticalBackgroundSize = 100;

    /// <summary>
    /// Init dialog with banners data and setting it.
    /// </summary>
    /// <param name="banners">Banners data.</param>
    public void Init(List<OfferWallBannerCompleteInfo> banners)
    {
        // Sorts the caller's list in place.
        banners.Sort();
        DisplayBanners(banners);
        CrossPromoAnalytics.SendOfferWallView(banners.Count);

        foreach (OfferWallBannerCompleteInfo banner in banners)
        {
            if (banner.BannerInfo.StatsSendShow)
            {
                CrossPromoAnalytics.SendEvent(CrossPromoAnalytics.GetEventJson("show", AppController.GetInstance().OfferWallLoader.ClientInfo, banner.BannerInfo));
            }
        }
    }

    /// <summary>
    /// Show banners on dialog.
    /// </summary>
    /// <param name="banners">Banners data.</param>
    private void DisplayBanners(List<OfferWallBannerCompleteInfo> banners)
    {
        _defaultBackgroundSize = _background.dimensions.y;

        float currentDialogHeight = 0;

        foreach (OfferWallBannerCompleteInfo banner in banners)
        {
            OfferWallBannerFormat.Size size = banner.BannerInfo.Format.GetBannerType();
            // The prefab is chosen by the numeric value of the banner's size type, so
            // _bannerPrefabs must be ordered to match OfferWallBannerFormat.Size.
            GameObject go = Instantiate(_bannerPrefabs[(int)size]);
            OfferWallBanner offerWallBannerScript = go.GetComponent<OfferWallBanner>();
            offerWallBannerScript.Init(banner, banners.Count);
            go.name = go.name + " " + banners.IndexOf(banner);
            Transform bannerTransform = go.transform;
            bannerTransform.parent = _bannersParent;

            float bannerWidth = banner.BannerInfo.Format.Width + _bannerOffset.x;
            Vector3 newPosition = _currentBannerPosition + new Vector3(bannerWidth, 0, 0);

            // Example with the default width 520 and gap 10: a 510-wide banner ends at 520 and
            // fits, so a second one would end at 1040 and wraps. Small 250-wide banners take 260
            // each, so two fit per row and the third wraps. Wrapping resets x to 0, moves y down
            // by the finished row's height and adds that height to the background.
            if (newPosition.x > _windowWidth)
            {
                _currentBannerPosition = new Vector3() { y = _currentBannerPosition.y - currentDialogHeight };
                _verticalBackgroundSize += currentDialogHeight;
                currentDialogHeight = 0;
            }

            Vector3 correction = new Vector3();
            // A small banner that is the last one and starts its row alone is shifted right by
            // half its width.
            if (banners.IndexOf(banner) == banners.Count - 1 && 
                size == OfferWallBannerFormat.Size.Small250 && 
                _currentBannerPosition.x == 0)
            {
                correction = new Vector3(banner.BannerInfo.Format.Width / 2, 0, 0);
            }

            bannerTransform.localPosition = _currentBannerPosition + correction;
            _currentBannerPosition += new Vector3(bannerWidth, 0, 0);

            // Row height is the tallest banner plus _bannerOffset.y, for example 205 + 36 = 241
            // for a big banner.
            currentDialogHeight = Mathf.Max(currentDialogHeight, _bannerOffset.y + banner.BannerInfo.Format.Height);

            if (banners.IndexOf(banner) == banners.Count - 1)
            {
                _verticalBackgroundSize += currentDialogHeight;
            }
        }

        _background.dimensions = new Vector2 { x = _background.dimensions.x, y = _verticalBackgroundSize };
        // Moves the root up by half of the background's growth; for example, a background going
        // from 300 to 582 moves it up 141.
        _root.localPosition = new Vector3(0, (_verticalBackgroundSize - _defaultBackgroundSize) / 2 , 0);
    }
}
