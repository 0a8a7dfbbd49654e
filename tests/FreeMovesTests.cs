/*
 * Tests FreeMovesController's daily limit: each use counts one of five attempts saved under
 * "FreeMovesData", the count survives a restart, and a CheckTime from an earlier day resets it.
 */
using System;
using JsonObject;
using UnityEngine;
using Xunit;

public class FreeMovesTests : GameTest
{
    private static FreeMovesController StartController()
    {
        FreeMovesController controller = new GameObject("FreeMoves").AddComponent<FreeMovesController>();
        Engine.Frame();
        return controller;
    }

    [Fact]
    public void FiveFreeMovesADayAreCountedAndKeptAfterARestart()
    {
        FreeMovesController controller = StartController();
        for (int i = 0; i < 5; i++)
        {
            Assert.True(controller.IsFreeMovesAvailable);
            // Each set counts one attempt, so five sets reach the saved count of 5 asserted below.
            controller.IsFreeMovesUsedInThisGame = true;
        }
        Assert.False(controller.IsFreeMovesAvailable);
        Assert.Equal(5, new JSON(PlayerPrefs.GetString("FreeMovesData")).ToInt("AttemptsCount"));

        // A reset engine and prefs reread from storage act as a restart, so the closed limit must
        // come from saved data.
        Engine.Reset();
        PlayerPrefs.Reload();
        Assert.False(StartController().IsFreeMovesAvailable);
    }

    [Fact]
    public void ANewDayStartsTheCountAgain()
    {
        // Five attempts stamped yesterday: the limit is reached, but on an earlier day.
        FreeMovesData yesterday = new FreeMovesData { CheckTime = DateTime.Now.AddDays(-1), AttemptsCount = 5 };
        PlayerPrefs.SetString("FreeMovesData", yesterday.ToJsonObject().serialized);

        FreeMovesController controller = StartController();

        Assert.True(controller.IsFreeMovesAvailable);
        JSON saved = new JSON(PlayerPrefs.GetString("FreeMovesData"));
        Assert.Equal(0, saved.ToInt("AttemptsCount"));
        Assert.Equal(DateTime.Today, DateTime.Parse(saved.ToString("CheckTime")).Date);
    }
}
