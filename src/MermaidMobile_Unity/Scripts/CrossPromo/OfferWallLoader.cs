/*
 * Fetches the offer wall's banner list from the server, chooses which banners to show, and turns
 * each one into a persistent tk2d sprite. Images are read from a disk cache under
 * persistentDataPath when possible; otherwise they are downloaded and then cached. Init must run
 * first: it creates LoadedBanners, sets the cache folder, loads the cache records from
 * PlayerPrefsSaver and deletes files whose records have expired. LoadOfferWall is a coroutine that
 * fills LoadedBanners one banner at a time and keeps the server's ClientInfo for analytics.
 * IsOfferWallReady tells callers when every chosen banner has arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JsonObject;
using UnityEngine;


public class OfferWallLoader : MonoBehaviour
{
    private const int CLIENT_ID_ANDROID = 235;
    private const int CLIENT_ID_IOS = 239;
    /// <summary>
    /// Each successful banner load pushes its cache record's expiry to now plus 30 days, so a
    /// banner loaded at least once a month keeps its file.
    /// </summary>
    private readonly TimeSpan EXPIRATION_SPAN = new TimeSpan(30,0,0,0);

    private bool _testMode = false;

    /// <summary>
    /// Number of banners chosen by CutBanners; IsOfferWallReady compares LoadedBanners.Count
    /// against it.
    /// </summary>
    private int _bannersToLoadCount;
    private OfferWallCacheData _cacheData;
    private string _cacheBannerPath;
    private bool _isLoadingStarted;

    public List<OfferWallBannerCompleteInfo> LoadedBanners { get; private set; }
    public OfferWallClientInfo ClientInfo { get; private set; }

    public void Init()
    {
        LoadedBanners = new List<OfferWallBannerCompleteInfo>();
        _cacheBannerPath = Application.persistentDataPath + "/offerwall/";
        _cacheData = PlayerPrefsSaver.ReadOfferWallCacheData();
        // A file deleted here fails the File.Exists check in PreloadBanners, so that banner is
        // downloaded again.
        CleanCache();
    }

    private string GetUrl()
    {
        StringBuilder sb = new StringBuilder();
        // Example on iOS: clientId=239 followed by targetLocale set to the current language's ISO
        // code. Every other platform sends 235.
        int clientId = Application.platform == RuntimePlatform.IPhonePlayer ? CLIENT_ID_IOS : CLIENT_ID_ANDROID;
        sb.Append("https://offers.example/v1");
        sb.AppendFormat("?clientId={0}&", clientId);
        sb.AppendFormat("targetLocale={0}", LangManager.GetCurrentLanguageISO());
        return sb.ToString();
    }

    /// <summary>
    /// Cache banners then send info to server
    /// </summary>
    public IEnumerator LoadOfferWall()
    {
        // _isLoadingStarted is never cleared in this class, so later calls on the same instance do
        // nothing and LoadedBanners keeps its first result.
        if (!_isLoadingStarted)
        {
            _isLoadingStarted = true;

            LoadedBanners.Clear(); // при каждом вызове приложения - осуществляется перегенерация текстур с диска, потому лишний мусор не накапливается

            List<OfferWallBannerInfo> rawBanners = null;

            if (_testMode)
            {
                rawBanners = new List<OfferWallBannerInfo>();
                PrepareTestBanners(rawBanners);

                _bannersToLoadCount = rawBanners.Count;
                foreach (OfferWallBannerInfo banner in rawBanners)
                {
                    PrepareBannerTexture(null, banner);
                }
            }
            else
            {
                WWW www = new WWW(GetUrl());
                yield return www;

                // On a request error rawBanners stays null and nothing is loaded;
                // _bannersToLoadCount keeps its previous value, which starts at 0.
                if (string.IsNullOrEmpty(www.error))
                {
                    OfferWallServerResponce response = new OfferWallServerResponce();
                    response.ReadFromJson(new JSON(www.text));
                    rawBanners = response.Banners;
                    ClientInfo = response.ClientInfo;
                }
            }

            if (rawBanners != null)
            {
                // The count is stored before loading starts, so IsOfferWallReady cannot report
                // ready part-way through.
                List<OfferWallBannerInfo> bannersToLoad = CutBanners(rawBanners);
                _bannersToLoadCount = bannersToLoad.Count;
                yield return StartCoroutine(PreloadBanners(bannersToLoad));
            }
        }
    }

    /// <summary>
    /// Loads the banners one after another, each awaited before the next. A banner is taken from
    /// disk only when the cache records list it and its file exists; otherwise its remotePath is
    /// downloaded. A banner whose texture ends up null is skipped and never added, so
    /// IsOfferWallReady stays false after that load.
    /// </summary>
    private IEnumerator PreloadBanners(List<OfferWallBannerInfo> bannersToLoad)
    {
        // preparing loading
        foreach (OfferWallBannerInfo banner in bannersToLoad)
        {
            Texture2D tex = null;

            string cachedPath = GetCachedBannerPath(banner);

            bool isBannerCachedBefore = _cacheData.IsBannerCached(banner);
            bool isBannerExists = File.Exists(cachedPath);

            // баннер сохранен в кэше, сылка на сервер - актуальная
            if (isBannerCachedBefore && isBannerExists)
            {
                tex = TryLoadBannerFromDisk(cachedPath, banner);
                yield return new WaitForSeconds(0.5f); //небольшая пауза, чтобы не было резкого скачка
            }
            else
            {
                WWW www = new WWW(banner.DisplayInfo.remotePath);
                yield return www;

                if(string.IsNullOrEmpty(www.error))
                {
                    tex = www.texture;
                }
            }

            if (tex != null)
            {
                PrepareBannerTexture(tex, banner);

                // For a disk load this stays true. For a download it is true only once the JPG has
                // been written, so a cache record is never added for a file that failed to save.
                bool readyToReport = true;

                // если баннер скачан с сервера - сохраняем
                if (!isBannerCachedBefore || !isBannerExists)
                {
                    readyToReport = TryWriteBannerToDisk(tex, banner, cachedPath);
                }

                if (readyToReport)
                {
                    // The record is refreshed on every successful load, including disk loads, and
                    // is saved right away.
                    _cacheData.ReportBannerLoaded(banner.ID, DateTime.Now + EXPIRATION_SPAN, cachedPath);
                    WriteCacheData();
                }
            }
        }
    }

    /// <summary>
    /// Returns null, after logging the exception, when reading or decoding throws. The size from
    /// banner.Format only sets up the texture before LoadImage replaces its contents with the
    /// decoded image.
    /// </summary>
    private Texture2D TryLoadBannerFromDisk(string cachedPath, OfferWallBannerInfo banner)
    {
        Texture2D result = null;

        try
        {
            using (FileStream sr = File.OpenRead(cachedPath))
            {
                byte[] contents = new byte[sr.Length];
                sr.Read(contents, 0, contents.Length);

                result = new Texture2D(banner.Format.Width, banner.Format.Height, TextureFormat.RGB24, false);
                result.LoadImage(contents);
            }

        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return result;
    }

    /// <summary>
    /// Returns true when the file was written or already existed; an existing file is not
    /// overwritten. Returns false when any step throws. The cache folder is created on first use.
    /// </summary>
    private bool TryWriteBannerToDisk(Texture2D tex, OfferWallBannerInfo banner, string path)
    {
        try
        {
            if (!Directory.Exists(_cacheBannerPath))
            {
                Directory.CreateDirectory(_cacheBannerPath);
            }

            if (!File.Exists(path))
            {
                // Encoded as JPG at quality 85, matching the .jpg name built by
                // GetCachedBannerPath.
                byte[] jpg = tex.EncodeToJPG(85);
                using (FileStream sw = new FileStream(path, FileMode.Create))
                {
                    sw.Write(jpg, 0, jpg.Length);
                }

                return true;
            }
            
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return false;
    }

    /// <summary>
    /// Wraps the texture in a new tk2d sprite whose collection uses 1 pixel per unit and the whole
    /// texture as its rect, so the sprite's size in units equals the texture's size in pixels. The
    /// object starts inactive and is named offerwall-&lt;ID&gt;; it and its collection survive
    /// scene loads, and the banner tile later reuses that collection. In test mode no sprite is
    /// made and the entry gets a null sprite.
    /// </summary>
    private void PrepareBannerTexture(Texture2D tex, OfferWallBannerInfo banner)
    {
        tk2dSprite sprite = null;

        if (!_testMode)
        {
            //convert to sprite
            tk2dSpriteCollectionSize size = tk2dSpriteCollectionSize.PixelsPerMeter(1);
            Rect rect = new Rect(0, 0, tex.width, tex.height);
            Vector2 pivot = new Vector2(0, 0);
            GameObject gameObj = tk2dSprite.CreateFromTexture(tex, size, rect, pivot);
            gameObj.SetActive(false);
            gameObj.name = "offerwall-" + banner.ID.ToString();
            sprite = gameObj.GetComponent<tk2dSprite>();

            //don't destroy
            DontDestroyOnLoad(sprite);
            DontDestroyOnLoad(sprite.Collection);
        }

        OfferWallBannerCompleteInfo preparedBanner = new OfferWallBannerCompleteInfo(banner, sprite);
        LoadedBanners.Add(preparedBanner);
    }

    /// <summary>
    /// Example: banner ID 42 maps to persistentDataPath/offerwall/42.jpg.
    /// </summary>
    private string GetCachedBannerPath(OfferWallBannerInfo info)
    {
        return _cacheBannerPath + info.ID.ToString() + ".jpg";
    }

    /// <summary>
    /// Все баннера которые нужно отобразить успешно подгружены
    /// </summary>
    /// <returns>true when all required banners loaded</returns>
    public bool IsOfferWallReady()
    {
        // Zero means nothing has been chosen yet or the list was empty, so an empty wall is never
        // reported ready.
        if (_bannersToLoadCount <= 0)
        {
            return false;
        }
        return _bannersToLoadCount == LoadedBanners.Count;
    }

    /// <summary>
    /// Sorts the list in place, then keeps only Big510 and Small250 banners. With exactly one big
    /// banner the result is that banner plus up to four small ones. With two or more big banners it
    /// is up to three big ones and no small ones. With no big banners it is up to four small ones.
    /// Example: 1 big and 6 small gives 5 banners; 4 big and 2 small gives 3 big.
    /// </summary>
    private List<OfferWallBannerInfo> CutBanners(List<OfferWallBannerInfo> banners)
    {
        banners.Sort();

        List<OfferWallBannerInfo> bannersToLoad = new List<OfferWallBannerInfo>();
        List<OfferWallBannerInfo> small = new List<OfferWallBannerInfo>();
        List<OfferWallBannerInfo> big = new List<OfferWallBannerInfo>();

        SplitBanners(banners, small, big);

        int smallCount = Mathf.Min(small.Count, 4);
        int bigCount = Mathf.Min(big.Count, 3);
        if (big.Count > 0)
        {
            if (big.Count == 1)
            {
                bannersToLoad.Add(big[0]);
                AddBanners(bannersToLoad, smallCount, small);
            }
            else
            {
                AddBanners(bannersToLoad, bigCount, big);
            }
        }
        else
        {
            AddBanners(bannersToLoad, smallCount, small);
        }

        return bannersToLoad;
    }

    /// <summary>
    /// maxCount must not exceed source.Count; the callers pass the smaller of the list size and the
    /// cap.
    /// </summary>
    private void AddBanners(List<OfferWallBannerInfo> result, int maxCount, List<OfferWallBannerInfo> source)
    {
        for (int i = 0; i < maxCount; i++)
        {
            result.Add(source[i]);
        }
    }

    /// <summary>
    /// Banners whose format type is neither size are dropped here.
    /// </summary>
    private void SplitBanners(List<OfferWallBannerInfo> source, List<OfferWallBannerInfo> small, List<OfferWallBannerInfo> big)
    {
        foreach (OfferWallBannerInfo banner in source)
        {
            switch (banner.Format.GetBannerType())
            {
                case OfferWallBannerFormat.Size.Big510:
                    big.Add(banner);
                    break;

                case OfferWallBannerFormat.Size.Small250:
                    small.Add(banner);
                    break;
            }
        }
    }

    private void WriteCacheData()
    {
        PlayerPrefsSaver.WriteOfferWallCacheData(_cacheData);
    }

    private void CleanCache()
    {
        // A failed delete is logged and the loop moves on to the next file.
        List<OfferWallCacheItem> expiredBanners = _cacheData.GetExpiredBanners(DateTime.Now);
        foreach (OfferWallCacheItem banner in expiredBanners)
        {
            try
            {
                File.Delete(banner.Path);
                Debug.Log("delecte cahce");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }


    private void PrepareTestBanners(List<OfferWallBannerInfo> source)
    {
        for (int i = 0; i < 0; i++)
        {
            OfferWallBannerInfo image = new OfferWallBannerInfo();
            image.Format.Code = "mobile-offerwall-510";
            image.Format.Height = 205;
            image.Format.Width = 510;
            image.Weight = 51;
            source.Add(image);
        }

        for (int i = 0; i < 4; i++)
        {
            OfferWallBannerInfo image = new OfferWallBannerInfo();
            image.Format.Code = "mobile-offerwall-250";
            image.Format.Height = 137;
            image.Format.Width = 250;
            image.Weight = 50;
            source.Add(image);
        }
    }

}
