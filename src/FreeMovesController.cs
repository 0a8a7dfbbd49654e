/*
 * Limits free moves to five uses per calendar day, stored in PlayerPrefs through
 * FreeMovesDataHolder. Start publishes the instance and resets the count when the stored date is
 * not today.
 */
using UnityEngine;
using System;

public class FreeMovesController : MonoBehaviour
{
    private const int MAX_ATTEMPTS_COUNT = 5;

    public static FreeMovesController Instance;

    private FreeMovesDataHolder _dataHolder;
    private bool _isFreeMovesUsed;

	public bool IsFreeMovesUsedInThisGame
	{
		get { return _isFreeMovesUsed; }
		set 
        {
            _isFreeMovesUsed = value;
            // Each assignment of true counts one use and saves at once, even if the flag was
            // already true; assigning false never lowers the count.
            if (_isFreeMovesUsed)
            {
                _dataHolder.Data.AttemptsCount++;
                _dataHolder.Data.CheckTime = DateTime.Now;
                _dataHolder.WriteData();
            }
        }
	}

    public bool IsFreeMovesAvailable
	{
		get { return _dataHolder.Data.AttemptsCount < MAX_ATTEMPTS_COUNT; }
	}

	void Start ()
	{
        Instance = this;
        _dataHolder = new FreeMovesDataHolder();
        if (System.DateTime.Now.Date != _dataHolder.Data.CheckTime.Date)
        {
            _dataHolder.Data.CheckTime = DateTime.Now;
            _dataHolder.Data.AttemptsCount = 0;
            _dataHolder.WriteData();
        }
	}
}
