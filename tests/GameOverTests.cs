/*
 * Drives the game over through GameOverScene and checks its printed log, the saved ObscuredPrefs
 * values and a few scene fields. Each test instance captures Console output in its own
 * StringWriter, and Scene clears it before building a scene, so text from an earlier scene in the
 * same test is lost, while Play returns everything printed since. The tests run one at a time
 * because Console.SetOut replaces the output for the whole process.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene from a command line, plays the game over and reads what it printed.
public class GameOverTests
{
    readonly StringWriter m_output = new StringWriter();

    public GameOverTests()
    {
        Console.SetOut(m_output);
    }

    GameOverScene Scene(string line)
    {
        m_output.GetStringBuilder().Clear();
        return new GameOverScene(line.Split(' '));
    }

    string Play(string line)
    {
        Scene(line).Play();
        return m_output.ToString();
    }

    [Fact]
    public void EndlessGameOverCountsUpTheRun()
    {
        // The expected texts give back the three numbers as the run's meters, the run's coins and
        // the coin total, grouped with a space every three digits; --best 2000 is below 12 345, so
        // the new run is expected as the best.
        string output = Play("endless 12345 1500 4000 --bots 3 --best 2000");
        Assert.Contains("coinRunText: 1 500\nCoinTotalText: 4 000\nMeterProgression: 12 345 m\nBestMeterText: 12 345 m\n", output);
        Assert.Contains("DeathReason: . . .\n", output);
        Assert.Contains("BestRun: shown, particles played\n", output);
        Assert.Contains("ShopButton: shown, clickable\nAdButton: shown, clickable\n", output);
        Assert.Contains("AdUtils: session finished", output);
    }

    [Fact]
    public void TapSkipsTheCountUpsToTheSameTexts()
    {
        int frames = Scene("endless 12345 1500 4000 --bots 3").Play();
        // The untapped output has to be read here, before the next Scene call clears the buffer.
        string output = m_output.ToString();
        int tappedFrames = Scene("endless 12345 1500 4000 --bots 3 --tap 10").Play();
        Assert.True(tappedFrames < frames / 2);
        Assert.Equal(Regex.Replace(output, "Frames: \\d+", ""), Regex.Replace(m_output.ToString(), "Frames: \\d+", ""));
    }

    [Fact]
    public void BotCountGivesTheFirstRunTipOrAchievements()
    {
        // With one bot the meters are expected as "-" and the tip TUTO_UPGRADE, with no
        // achievement reported.
        string first = Play("endless 800 50 100 --bots 1");
        Assert.Contains("MeterProgression: -\nBestMeterText: -\n", first);
        Assert.Contains("DeathReason: TUTO_UPGRADE\n", first);
        Assert.DoesNotContain("achievement", first);
        // With 30 bots, the 15 and 30 achievements are expected at 100, but not the 50 one.
        string veteran = Play("endless 800 50 100 --bots 30");
        Assert.Contains("achievement ACHIEVEMENT_ID_BOTS_15 100\n", veteran);
        Assert.Contains("achievement ACHIEVEMENT_ID_BOTS_30 100\n", veteran);
        Assert.DoesNotContain("BOTS_50", veteran);
    }

    [Fact]
    public void TutorialTipWaitsForATap()
    {
        GameOverScene scene = Scene("endless 800 50 100 --story 1");
        // No tap is given here; the expected state is StoryProgression 2 and TutoFuel still at x
        // scale 0.
        scene.Play();
        Assert.Contains("TutoCanvas: TUTO_FIN_ASTEROID\n", m_output.ToString());
        Assert.Equal(2, ObscuredPrefs.GetInt("StoryProgression"));
        Assert.Equal(0f, scene.View.TutoFuel.transform.localScale.x);
    }

    [Fact]
    public void DoneChallengesArePaidOnce()
    {
        GameOverScene scene = Scene("endless 800 50 100 --story 3 --best 1200");
        // Playing the same scene twice without calling Scene again keeps both plays in the buffer.
        // A best of 1200 passes the 500 and 1000 goals, so 100 + 200 is paid onto the given total
        // of 100, making 400, and the second play must not raise it.
        scene.Play();
        scene.Play();
        string output = m_output.ToString();
        Assert.Contains("Challenge: 500 m +100 完成 | 1 000 m +200 完成 | 2 500 m +500 未完成", output);
        Assert.Contains("CoinTotalText: 400\n", output);
        Assert.Equal(400, scene.Player.Charac.CurrentGold);
    }

    [Fact]
    public void LootboxPanelShowsTheRunsBoxes()
    {
        Assert.Contains("Lootbox: 2\n", Play("endless 800 50 100 --lootboxes 2"));
        Assert.DoesNotContain("Lootbox:", Play("endless 800 50 100"));
    }

    [Fact]
    public void GoldBootDoublesTheRunsCoins()
    {
        GameOverScene scene = Scene("endless 800 500 2000");
        // GoldBoot is set after the scene is built and before Play; the run's 500 coins are
        // expected as 1 000, and the total stays at the given 2 000.
        ObscuredPrefs.SetInt("GoldBoot", 1);
        scene.Play();
        Assert.Contains("coinRunText: 1 000\nCoinTotalText: 2 000\n", m_output.ToString());
    }

    [Theory]
    [InlineData(200, 0, "held back", "Tuto")]
    [InlineData(200, 1, "clickable", "Endless")]
    [InlineData(300, 1, "held back", "Tuto")]
    public void RestartIsHeldBackWhileAnUpgradeIsAffordable(int totalGold, int fuelTankerLevel, string restart, string scene)
    {
        GameOverScene gameOver = Scene("endless 800 50 " + totalGold + " --scene Tuto --click restart");
        ObscuredPrefs.SetInt("FUEL_TANKER", fuelTankerLevel);
        gameOver.Play();
        Assert.Contains("RestartBtn: shown, " + restart + "\n", m_output.ToString());
        Assert.Contains("Scene: " + scene + "\n", m_output.ToString());
    }

    [Fact]
    public void DailyWinUnlocksTheSkinCard()
    {
        string output = Play("daily 200 900 10 10 win");
        // A win is expected to store 1 under today's SKIN_DAY_ key and, with 10 of 10 collected,
        // to show 5 and 10 as the mid and full marks.
        Assert.Contains("SkinCard: 新皮肤, SkinDay" + DateTime.Today.Day + "\n", output);
        Assert.Equal(1, ObscuredPrefs.GetInt("SKIN_DAY_" + DateTime.Today.Day));
        Assert.Contains("coinRunText_Daily: 200\nboulonText_Daily: 10\nCoinTotalText_Daily: 900\nMidText: 5\nFullText: 10\n", output);
        Assert.Contains("RestartBtn_daily: shown, clickable\nAdButton_daily: shown, clickable\n", output);
        // The last stop of the Count_Lp_01 sound must come after its last start, so the loop is
        // not left playing.
        Assert.True(output.LastIndexOf("Count_Lp_01 stopped") > output.LastIndexOf("Count_Lp_01 playing"));
    }

    [Theory]
    [InlineData(4, 1, 120)]
    [InlineData(5, 2, 150)]
    [InlineData(10, 3, 300)]
    public void DailyStarsFollowTheCollectedCount(int collected, int stars, int gauge)
    {
        string output = Play("daily 200 900 " + collected + " 10 win");
        Assert.Contains("Stars: " + stars + "\nProgressGauge: " + gauge + " of 300\n", output);
    }

    [Fact]
    public void DailyLossShowsTheDeathTipsWithoutStars()
    {
        GameOverScene scene = Scene("daily 200 900 3 10 lose");
        scene.Play();
        Assert.Contains("Stars: 0\n", m_output.ToString());
        Assert.DoesNotContain("SkinCard:", m_output.ToString());
        // On a loss the daily death tips are expected fully shown, at alpha 1.
        Assert.Equal(1f, scene.View.DeathRoot_Daily.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void TutoRestartsAsEndlessAfterAnInterstitial()
    {
        Assert.Contains("AdManager: interstitial watched\nScene: Endless\n", Play("endless 800 50 100 --scene Tuto --click restart"));
    }

    [Fact]
    public void ContinueAfterARewardedVideo()
    {
        GameOverScene scene = Scene("endless 12345 50 100 --click continue");
        scene.Play();
        string output = m_output.ToString();
        Assert.Contains("AdManager: rewarded video watched, placement Restart\n", output);
        Assert.Contains("FMOD: event:/MUSIC/MUS_Cosmobot_01 Progression 13\n", output);
        Assert.Contains("View: hidden\nBot: continuing\n", output);
        // Played again on the same scene after the continue, the ad button is expected held back,
        // since the run has no second continue.
        scene.Play();
        Assert.Contains("AdButton: shown, held back\n", m_output.ToString());
    }

    [Fact]
    public void AdCleanerSkipsTheAds()
    {
        GameOverScene restart = Scene("endless 800 50 100 --scene Tuto --click restart");
        // AdCleaner is set after each scene is built and before its Play; no interstitial or
        // rewarded video is expected, yet the restart and continue still go through.
        ObscuredPrefs.SetInt("AdCleaner", 1);
        restart.Play();
        Assert.DoesNotContain("interstitial", m_output.ToString());
        Assert.Contains("Scene: Endless\n", m_output.ToString());
        GameOverScene next = Scene("endless 800 50 100 --click continue");
        ObscuredPrefs.SetInt("AdCleaner", 1);
        next.Play();
        Assert.DoesNotContain("rewarded", m_output.ToString());
        Assert.Contains("View: hidden\nBot: continuing\n", m_output.ToString());
    }
}
