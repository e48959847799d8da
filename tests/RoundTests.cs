/*
 * Plays match-3 rounds through the Host harness, from the board's first moves to game over,
 * mystery boxes and score shares. Each test calls Open to boot the match scene with a player who
 * is past the tutorial. When a subscription state is given, that player is also registered on the
 * test server with a save that is loaded. Open then enters the round with the chosen boosts. Tests
 * drive the board with Match3Scene helpers and engine time steps, then wait with Settle or Until
 * before they check scores, HUD text, saves, rewards and posts. Grid, At and Cells read
 * Match3Scene.Grid on every call, so they follow the new board after Play Again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Altitude.Game;
using M3;
using PRITANEX;
using PlatformServer;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class RoundTests : Host
	{
		/// <summary>
		/// Identifier given to the player with SetMIN and used as the key for the server's
		/// registration, subscription, save, audit and box lookups in these tests.
		/// </summary>
		const string Min = "9171234567";

		static GemGrid Grid => Match3Scene.Grid;
		static Gem At(int x, int y) => Grid.GetGem(x, y);
		/// <summary>
		/// Walks the board row by row: index i maps to x = i % width and y = i / width, so on a
		/// board 8 wide i = 9 gives (1, 1). The sequence is lazy and reads the grid again each time
		/// it is enumerated.
		/// </summary>
		static IEnumerable<Gem> Cells() => Enumerable.Range(0, Grid.width * Grid.height).Select(i => At(i % Grid.width, i / Grid.width));
		/// <summary>
		/// Blocks until the grid stops reporting busy, so swaps, clears, refills and cascades have
		/// finished before a test asserts.
		/// </summary>
		static void Settle() => Until(() => !Grid.GetIsBusy());
		static Player Me => Player.GetInstance();
		/// <summary>
		/// Sums all three currencies, so a reward of any kind shows as one change in the total.
		/// </summary>
		static int Purse() => Me.GetCoins() + Me.GetGems() + Me.GetEnergy();

		/// <summary>
		/// Records the size of each score change rather than the running total: starting at 0,
		/// changes to 30 and then 75 give [30, 45]. The handler stays attached and the list keeps
		/// growing, so call this before the move being measured and clear the list between moves.
		/// </summary>
		static List<int> Scores()
		{
			ScoreTracker score = Grid.scoreTracker;
			List<int> steps = new List<int>();
			int last = score.GetScore();
			score.OnScoreChanged += () => { steps.Add(score.GetScore() - last); last = score.GetScore(); };
			return steps;
		}

		/// <summary>A player past the tutorial (verified, loaded if a state is given) enters a round on a phone.</summary>
		void Open(BoostType boosts = BoostType.None, SubscriptionState? state = null, string save = null)
		{
			// Set before any scene registers or boots, so code that checks the platform during
			// boot sees Android.
			Application.platform = RuntimePlatform.Android;
			Scenes.Register();
			Match3Scene.Register();
			Match3Scene.Boot();
			Me.SetMIN(Min);
			Me.SetHasSeenTutorial(true);
			// Without a state the player is never registered or loaded on the server, so that
			// player's later syncs fail, which the failed-save test relies on.
			if (state != null)
			{
				Register(Min);
				Server.SetSubscription(Min, state.Value);
				Server.SetGameData(Min, save);
				bool loaded = false;
				// Wait returns only after Load reports Success.
				Me.Load(l => loaded = l == Player.LoadResponse.Success);
				Wait(() => loaded);
			}
			// Entering last means the round starts with the loaded save and the given boosts.
			Match3Scene.Enter(boosts);
		}

		[Fact]
		public void RoundRunsFromKickoffThroughAHintedSwapAndAlertsToGameOver()
		{
			// Before Kickoff the score is 0 and neither the gem picker nor the timer is enabled.
			Open();
			UIHud hud = Get<UIHud>("UIHud");
			Assert.Equal(0, hud.scoreTracker.GetScore());
			Assert.False(Grid.gemPicker.enabled || hud.timeTracker.enabled);
			Match3Scene.Kickoff();
			// Skipping the hint delay and running one frame makes the grid animate a hint on
			// exactly two gems. Dragging the first onto the second makes the hinted swap, which
			// must score.
			Engine.Skip(Grid.hintDelay);
			Engine.Frame();
			Gem[] hint = Cells().Where(g => g.animator.GetBool("ShowHint")).ToArray();
			Assert.Equal(2, hint.Length);
			Match3Scene.Drag(hint[0].GetGridX(), hint[0].GetGridY(), hint[1].GetGridX(), hint[1].GetGridY());
			Settle();
			int score = hud.scoreTracker.GetScore();
			Assert.True(score > 0);
			Assert.Equal("Score: " + score, hud.scoreText.text);
			Assert.Equal(ScoreConfig.GetCurrencyAward(score).ToString(), hud.coinText.text);
			// Without boosts the round starts at 60 seconds (the boost test checks 60 plus the
			// extra time). So 35 more seconds cross the 30-seconds-left mark and raise exactly one
			// alert, and 30 more run the clock to 0:00 and add the second alert.
			Engine.Skip(35);
			Engine.Frame();
			Assert.Equal(new[] { "30 seconds left!" }, Match3Scene.Alerts);
			Engine.Skip(30);
			Engine.Frame();
			Assert.Equal(new[] { "30 seconds left!", "Hurry up!" }, Match3Scene.Alerts);
			Assert.Equal("0:00", hud.timeText.text);
			Assert.Equal(0f, hud.timeProgressBar.GetValue());
			// The game over window must show the same score the HUD had.
			Match3Scene.EndRound();
			Assert.Equal(score.ToString(), Get<UIGameOver>("UIGameOver").scoreText.text);
		}

		[Fact]
		public void PickerKeepsToTheLockAndAMatchlessSwapSwitchesBack()
		{
			Open();
			Match3Scene.Kickoff();
			Match3Scene.Paint();
			bool swapped = false;
			Grid.OnGemSwapped += (a, b) => swapped = true;
			Gem first = At(1, 0), second = At(2, 0);
			// With the picker locked to (0, 0), a drag between (1, 0) and (2, 0) is ignored and no
			// gem starts switching.
			Grid.gemPicker.Lock(0, 0);
			Match3Scene.Drag(1, 0, 2, 0);
			Assert.False(first.GetIsSwitching());
			Grid.gemPicker.Unlock();
			// Once unlocked, the drag sets both gems switching. They make no match, so they switch
			// back to their own cells and positions and OnGemSwapped never fires.
			Match3Scene.Drag(1, 0, 2, 0);
			Assert.True(first.GetIsSwitching() && second.GetIsSwitching());
			Until(() => !first.GetIsSwitching() && !second.GetIsSwitching());
			Assert.Equal(new[] { first, second }, new[] { At(1, 0), At(2, 0) });
			Assert.Equal(Grid.GridToWorldPosition(1, 0), first.transform.position);
			Assert.False(swapped);
		}

		[Fact]
		public void LineOfThreeClearsScoresRefillsAndCascades()
		{
			Open();
			// Each string paints row y = its index, with the character index as x. Swapping the O
			// at (0, 7) with the P at (1, 7) puts a P under the P gems at (0, 5) and (0, 6), a
			// vertical line of three.
			Match3Scene.Paint("", "", "", "", "O", "P", "P", "OPO");
			List<int> steps = Scores();
			// The line's three gems as objects, including the P that the swap moves from (1, 7) to
			// (0, 7).
			Gem[] line = { At(0, 5), At(0, 6), At(1, 7) };
			Assert.True(Grid.Swap(At(0, 7), At(1, 7)));
			Settle();
			// The first score change is three cleared gems at the per-gem score.
			Assert.Equal(3 * GemConfig.GetScore(), steps[0]);
			// The Orange gem fell in beside the other two.
			Assert.True(steps.Count > 1 && steps[1] >= steps[0]);
			// Each cleared gem has either gone back under the gem pool's transform or been reused
			// on the board by the refill.
			Assert.All(line, g => Assert.True(g.transform.parent == GemPool.GetCurrent().transform || Cells().Contains(g)));
			// After the refill every cell holds an active gem that is not marked cleared.
			Assert.All(Cells(), g => Assert.True(g.gameObject.activeSelf && !g.GetIsCleared()));
			// A floating clear-score label shows the first change's amount.
			Assert.Contains(steps[0].ToString(), UnityEngine.Object.FindObjectsOfType<UIGemClearScore>().Select(s => s.GetComponent<UnityEngine.UI.Text>().text));
		}

		[Fact]
		public void LineOfFourMakesALineBlastThatClearsItsRowAndFiresPowerupsThere()
		{
			Open();
			// Row 6 has a P at (2, 6) and row 7 has P at x = 0, 1 and 3, so swapping (2, 6) with
			// (2, 7) completes four in row 7.
			Match3Scene.Paint("", "", "", "", "", "", "..P", "PP.P");
			List<int> steps = Scores();
			Gem blast = At(2, 6);
			Grid.Swap(blast, At(2, 7));
			Settle();
			// Only three gems score, because the swapped gem is not cleared: it stays at (2, 7) as
			// a powerup whose effect clears its row.
			Assert.Equal(3 * GemConfig.GetScore(), steps[0]);
			Assert.Same(blast, At(2, 7));
			PowerupType type = blast.GetComponent<Powerup>().type;
			Assert.Equal(PowerupEffect.ClearRow, type.effect);
			// Row 7 paints an O at (2, 7), where the blast still sits, with more O at (2, 5) and
			// (1, 6). Swapping (1, 6) with (2, 6) makes a column of three that sets off the blast.
			Match3Scene.Paint("", "", "", "", "", "..O", ".O", "..O");
			// A time powerup placed in row 7 fires when the blast clears that row.
			At(5, 7).gameObject.AddComponent<Powerup>().type = new PowerupType { effect = PowerupEffect.ExtendTime };
			TimeTracker time = Grid.timeTracker;
			steps.Clear();
			Grid.Swap(At(1, 6), At(2, 6));
			Settle();
			// The change is the blast's bonus plus ten gems: the two O above the blast and the
			// whole of row 7, eight gems on this board.
			Assert.Equal(type.scoreBonus + 10 * GemConfig.GetScore(), steps[0]);
			Assert.Null(blast.GetComponent<Powerup>().type);
			// The round was never kicked off, so the clock has not run and the remaining time is
			// exactly the start plus one extension.
			Assert.Equal(time.GetStartingTime() + PowerupConfig.GetExtendTimeDuration(), time.GetRemainingTime());
		}

		[Fact]
		public void BoostsGiveTheShuffleButtonExtraTimeAndAPowerup()
		{
			// The boost flags combine, and each of the three must take effect on entry.
			Open(BoostType.Shuffle | BoostType.ExtraTime | BoostType.Powerup);
			UIHud hud = Get<UIHud>("UIHud");
			Assert.Equal(60f + BoostConfig.GetExtraTime(), hud.timeTracker.GetStartingTime());
			Assert.Single(Cells(), g => g.GetComponent<Powerup>() != null);
			Match3Scene.Kickoff();
			// The snapshot is taken after Kickoff. The shuffle must change the order while keeping
			// the same set of gem objects.
			Gem[] was = Cells().ToArray();
			hud.shuffleButton.onClick.Invoke();
			Settle();
			Assert.NotEqual(was, Cells());
			Assert.Empty(was.Except(Cells()));
			// The shuffle button hides after one use, and shuffling scores nothing.
			Assert.False(hud.shuffleButton.gameObject.activeSelf);
			Assert.Equal(0, hud.scoreTracker.GetScore());
		}

		[Theory]
		[InlineData(600, 10, true)]
		[InlineData(300, 5, false)]
		public void GameOverShowsAndKeepsScoreCoinsAndHighScoreAndSavesThem(int score, int coins, bool isHigh)
		{
			// The save starts with 200 coins and a high score of 500. A score of 600 earns 10
			// coins and sets a new high score, while 300 earns 5 coins and keeps 500.
			Open(state: SubscriptionState.Subscribed, save: "{\"coins\":200,\"highScore\":500,\"lastSaveTime\":\"1\"}");
			Grid.scoreTracker.AddScore(score);
			Match3Scene.EndRound();
			// Game over hides the loading window once its save has finished.
			Until(() => !Showing("UILoading"));
			UIGameOver over = Get<UIGameOver>("UIGameOver");
			Assert.Equal(new[] { score.ToString(), coins.ToString() }, new[] { over.scoreText.text, over.coinsText.text });
			Assert.Equal(isHigh, over.highScoreIndicator.activeSelf);
			Assert.Equal(new[] { isHigh ? score : 500, 200 + coins }, new[] { Me.GetHighScore(), Me.GetCoins() });
			// The server's stored save must carry the player's new high score and coin total.
			Dictionary<string, object> saved = (Dictionary<string, object>)Json.Deserialize(Server.GetGameData(Min));
			Assert.Equal(new object[] { Me.GetHighScore(), Me.GetCoins() }, new[] { saved["highScore"], saved["coins"] });
			// The round wrote exactly one audit log, and it names the match reward.
			Assert.Contains("MatchReward", Server.GetAuditLogs(Min).Single());
			over.OnMainMenuClick();
			Until(() => Application.loadedLevelName == "Menu");
		}

		[Fact]
		public void FailedSavesLoseTheConnectionAndMainMenuGoesToSplash()
		{
			Open();
			// This player was never registered on the server, so saves fail. Five sync requests go
			// out before the player is marked as having lost the connection, and the loading
			// window is not left up.
			Match3Scene.EndRound();
			Until(() => Me.GetHasLostConnection());
			Assert.Equal(5, Server.Requests.Count(r => r.Path.EndsWith("/sync/")));
			Assert.False(Showing("UILoading"));
			// After a lost connection the main menu button loads Splash instead of Menu.
			Get<UIGameOver>("UIGameOver").OnMainMenuClick();
			Until(() => Application.loadedLevelName == "Splash");
		}

		[Fact]
		public void PlayAgainSetsUpANewBoard()
		{
			Open();
			GemGrid old = Grid;
			Match3Scene.EndRound();
			Get<UIGameOver>("UIGameOver").OnPlayAgain();
			// Play again builds a new grid. The wait holds until the new grid has gems and is
			// idle, and its picker stays disabled until a Kickoff, as on the first entry.
			Until(() => Grid != old && Grid.GetGem(0, 0) != null && !Grid.GetIsBusy());
			Assert.True(Showing("UIHud") && !Showing("UIGameOver"));
			Assert.False(Grid.gemPicker.enabled);
		}

		[Fact]
		public void BoxSpawnedInTheRoundIsCollectedAndGivesAConfiguredReward()
		{
			MysteryBoxConfig config = MysteryBoxConfig.Instance;
			// Setting every chance to 1 makes a box spawn during the first seconds of the round.
			config.overallChance = 1;
			foreach (MysteryBoxConfig.ChanceToSpawn chance in config.chances)
				chance.chance = 1;
			Open(state: SubscriptionState.Subscribed, save: "{\"energy\":0,\"lastSaveTime\":\"1\"}");
			Match3Scene.Kickoff();
			// The loop's increment runs a frame after each one-second skip, three times in all.
			for (int i = 0; i < 3; i++, Engine.Frame())
				Engine.Skip(1);
			// The box is the one gem that has a child object.
			Gem box = Cells().Single(g => g.transform.childCount > 0);
			// dx points toward room on the board (right unless x is 6 or more). otherRow is the
			// row above, or row 1 when the box is in row 0.
			int x = box.GetGridX(), y = box.GetGridY(), dx = x < 6 ? 1 : -1, otherRow = y > 0 ? y - 1 : 1;
			string[] rows = new string[Grid.height];
			// Paints the box and its dx neighbour O and puts another O at x + 2dx in the other
			// row, which the swap below brings beside them. For a box at (2, 3): dx = 1 and
			// otherRow = 2, so O land at (2, 3), (3, 3) and (4, 2), and swapping (4, 3) with (4,
			// 2) lines up x = 2 to 4 in row 3.
			rows[otherRow] = new string('.', x + 2 * dx) + "O";
			rows[y] = new string('.', Math.Min(x, x + dx)) + "OO";
			Match3Scene.Paint(rows);
			Grid.Swap(At(x + 2 * dx, y), At(x + 2 * dx, otherRow));
			Settle();
			// Matching the box gem collects it.
			Assert.Equal(1, Grid.GetMysteryBoxesCollected());
			Match3Scene.EndRound();
			// The purse is read before opening, so the check below measures only this box's
			// reward.
			int purse = Purse();
			Get<UIMysteryBox>("UIMysteryBox").OnMysteryBoxOpened();
			// Five seconds let the box open before the result window shows.
			Engine.Skip(5);
			Until(() => Showing("UIMysteryBoxResult"));
			UIMysteryBoxResult result = Get<UIMysteryBoxResult>("UIMysteryBoxResult");
			Assert.Equal(result.rewardToDisplay.prizeText, result.prizeText.text);
			// The prize text shown and the currency added both come from the reward chosen for
			// display, and a subscribed session is not marked bad.
			Assert.Equal(purse + result.rewardToDisplay.amount, Purse());
			Assert.False(Me.GetIsBadSession());
			result.OnContinueClick();
			Assert.True(Showing("UIGameOver"));
		}

		[Theory]
		[InlineData(SubscriptionState.None, false, 1)]
		[InlineData(SubscriptionState.Subscribed, true, 1)]
		[InlineData(SubscriptionState.Subscribed, true, 2)]	// the first box of the two gave a configured reward
		public void BoxGivesTheRealPrizeOrMarksAnUnsubscribedSessionBad(SubscriptionState state, bool real, int boxes)
		{
			Open(state: state);
			MysteryBoxConfig config = MysteryBoxConfig.Instance;
			// One inactive object serves as every reward's prize prefab, so the container's child
			// count shows how many prizes were placed.
			GameObject prize = new GameObject("Prize");
			prize.SetActive(false);
			foreach (MysteryBoxConfig.Reward reward in config.rewards)
				reward.prizePrefab = prize;
			config.realWorldReward.prizePrefab = prize;
			UIMysteryBoxResult result = Get<UIMysteryBoxResult>("UIMysteryBoxResult");
			for (int box = 1; box <= boxes; box++)
			{
				// Only the last box can be real; in the two-box case the first box gives a
				// configured reward.
				Server.SetMysteryBoxReal(Min, real && box == boxes);
				Me.SetEnergy(0);	// room for an energy reward
				int purse = Purse();
				// Hiding all windows first lets the box window show afresh on each pass of the
				// loop.
				Game.GetUIMgr().HideAllUI();
				Game.GetUIMgr().Show("UIMysteryBox");
				Get<UIMysteryBox>("UIMysteryBox").OnMysteryBoxOpened();
				Engine.Skip(5);
				Until(() => Showing("UIMysteryBoxResult"));
				// The session is bad exactly when the player is not subscribed, whatever the box
				// gave.
				Assert.Equal(!real, Me.GetIsBadSession());
				// A configured reward changes the purse; only the real prize leaves it unchanged.
				Assert.Equal(real && box == boxes, purse == Purse());
			}
			Assert.Equal(real ? config.realWorldReward.prizeText : result.rewardToDisplay.prizeText, result.prizeText.text);
			// Only one prize stays in the container, even after two boxes.
			Assert.Equal(1, result.prizeContainer.transform.childCount);
			result.OnContinueClick();
			// A real prize leads to the ratings prompt; otherwise continue returns to game over.
			Assert.True(Showing(real ? "UIRatingsPrompt" : "UIGameOver"));
		}

		[Fact]
		public void ScoreShareFeedPostsTheScoreAndShowsSuccess()
		{
			Open();
			// 600 matches the game over test, where it earns 10 coins, the amount in the post's
			// text.
			Grid.scoreTracker.AddScore(600);
			Game.GetUIMgr().Show("UIFBScoreShare");
			UIFBScoreShare share = Get<UIFBScoreShare>("UIFBScoreShare");
			share.messageInputField.text = "Hi";
			share.OnSubmitClick();
			Until(() => Showing("UIFBShareSuccess"));
			FacebookConfig.FeedPost post = FacebookConfig.GetInstance().scorePost;
			// Exactly one post goes to the feed. The message comes first, then the config's link,
			// name, caption and picture, then the generated text.
			Assert.Equal("me/feed", FB.Posts.Single().Query);
			Assert.Equal(new[] { "Hi", post.link, post.name, post.caption, post.picture, "I scored 600 points and won 10 coins!" }, FB.Posts[0].Fields.Values);
			// After success, both the share window and the loading window are hidden.
			Assert.False(Showing("UIFBScoreShare") || Showing("UILoading"));
		}

		[Fact]
		public void HighScoreShareFailsOnDeclinedLoginThenPostsTheHighScore()
		{
			Open();
			Me.SetHighScore(1200);
			// A declined login shows the fail window, posts nothing and leaves the share window
			// open so the player can submit again.
			FB.LoginDeclined = true;
			Game.GetUIMgr().Show("UIFBHighScoreShare");
			UIFBHighScoreShare share = Get<UIFBHighScoreShare>("UIFBHighScoreShare");
			share.OnSubmitClick();
			Until(() => Showing("UIFBShareFail"));
			Assert.Empty(FB.Posts);
			Assert.True(Showing("UIFBHighScoreShare"));
			FB.LoginDeclined = false;
			share.OnSubmitClick();
			Until(() => Showing("UIFBShareSuccess"));
			FacebookConfig.FeedPost post = FacebookConfig.GetInstance().highScorePost;
			// Skip(3) passes over the message, link and name, in the field order the score share
			// test checks.
			Assert.Equal(new[] { post.caption, post.picture, "My new high score is 1200 points!" }, FB.Posts.Single().Fields.Values.Skip(3));
		}
	}
}
