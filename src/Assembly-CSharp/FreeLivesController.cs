/*
 * Limits free lives to five requests per calendar day, counting them in a record kept in
 * PlayerPrefs through FreeLivesDataHolder. Start loads the record, publishes the instance, and
 * zeroes the count when the stored date is not today.
 */
using UnityEngine;
using System;

public class FreeLivesController : MonoBehaviour
{
    private const int MAX_ATTEMPTS_COUNT = 5;

    public static FreeLivesController Instance;

    private FreeLivesDataHolder _dataHolder;
    private bool _isFreeLivesUsed;


    public bool IsFreeLivesUsedInThisGame
    {
        get { return _isFreeLivesUsed; }
        set { _isFreeLivesUsed = value; }
    }

    public bool IsFreeLivesAvailable
    {
        // After five requests on one day this is false until a Start on a later day resets the
        // count.
        get { return _dataHolder.Data.AttemptsCount < MAX_ATTEMPTS_COUNT; }
    }

    public void LiveRequested()
    {
        _dataHolder.Data.AttemptsCount++;
        _dataHolder.Data.CheckTime = DateTime.Now;
        _dataHolder.WriteData();
    }

    private void Start()
    {
        Instance = this;
        _dataHolder = new FreeLivesDataHolder();
        if (DateTime.Now.Date != _dataHolder.Data.CheckTime.Date)
        {
            _dataHolder.Data.CheckTime = DateTime.Now;
            _dataHolder.Data.AttemptsCount = 0;
            _dataHolder.WriteData();
        }
    }
}
