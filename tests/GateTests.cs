/*
 * Drives the phone-number register gate, the verification-code gate, the Facebook gate and the
 * platform manager against the recording platform server, then checks what the game stored and
 * which requests reached that server. RegisterGate plays the splash until the register gate shows,
 * and VerifyGate goes on from there by registering Min, so every verify test starts from a code
 * the server has issued for that number. Sent selects the server's recorded requests by path,
 * which lets tests count register and verify calls.
 */
using System.Collections.Generic;
using System.Linq;
using M3;
using PlatformServer;
using PRITANEX;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GateTests : Host
	{
		/// <summary>
		/// Nine digits. Tests type it with a leading "0", which gives the ten characters the
		/// register field allows, and expect the game to keep it without the zero.
		/// </summary>
		const string Min = "917000001";

		/// <summary>The register gate a new player reaches, its field taking 10 digits as the scene sets it.</summary>
		static UIRegisterGate RegisterGate()
		{
			StartupTests.Splash();
			Until(() => Showing("UIRegisterGate"));
			UIRegisterGate gate = Get<UIRegisterGate>("UIRegisterGate");
			gate.numberInputField.characterLimit = 10;
			return gate;
		}

		static UIVerifyGate VerifyGate()
		{
			UIRegisterGate register = RegisterGate();
			register.numberInputField.text = "0" + Min;
			register.OnRegisterClick();
			Until(() => Showing("UIVerifyGate"));
			UIVerifyGate gate = Get<UIVerifyGate>("UIVerifyGate");
			gate.verificationCodeField.characterLimit = 4;
			return gate;
		}

		RecordedRequest[] Sent(string path)
		{
			// The path must match exactly, so "/player/" does not count the
			// "/player/{min}/verify/" requests.
			return Server.Requests.Where(r => r.Path == path).ToArray();
		}

		[Fact]
		public void RegisterKeepsTheTrimmedNumberAndShowsTheVerifyGate()
		{
			VerifyGate();
			Assert.False(Showing("UIRegisterGate"));
			Assert.Equal(Min, Player.GetInstance().GetMIN());
			Assert.Equal(Min, PlayerPrefs.GetString(PrefsTypes.MobileIdentificationNumber));
			// Exactly one register request was sent, and its username form field holds the number
			// without the leading zero.
			Assert.Equal(Min, Sent("/player/").Single().Form["username"]);
			Assert.NotNull(Server.GetVerificationCode(Min));
		}

		[Fact]
		public void ShortNumberDoesNothing()
		{
			UIRegisterGate gate = RegisterGate();
			// Six characters is short of the field's ten. One frame lets the gate update the
			// button before the check, and the click that follows must still send nothing.
			gate.numberInputField.text = "091700";
			Engine.Frame();
			Assert.False(gate.registerButton.interactable);
			gate.OnRegisterClick();
			Engine.RunFrames(5);
			Assert.Empty(Sent("/player/"));
			Assert.Equal("", Player.GetInstance().GetMIN());
			Assert.True(Showing("UIRegisterGate"));
		}

		[Fact]
		public void RegisterWithNoServerShowsTimeout()
		{
			UIRegisterGate gate = RegisterGate();
			// Points the platform at a closed address, so the register request fails and the
			// timeout window must appear while the register gate stays up.
			AltitudePlatformMgr.Instance.altitudeURL = StartupTests.ClosedUrl();
			gate.numberInputField.text = "0" + Min;
			gate.OnRegisterClick();
			Until(() => Showing("UIVcodeTimeout"));
			Assert.False(Showing("UILoading"));
			Assert.True(Showing("UIRegisterGate"));
		}

		[Fact]
		public void ServerCodeValidatesKeepsTheSessionAndRunsTheFacebookGate()
		{
			UIVerifyGate gate = VerifyGate();
			gate.verificationCodeField.text = Server.GetVerificationCode(Min);
			gate.OnVerifyClick();
			Until(() => Showing("UIFBGate"));
			Assert.True(Player.GetInstance().GetIsValidated());
			Assert.NotEmpty(PlayerPrefs.GetString(PlatformPrefsTypes.SessionID));
			Assert.False(Showing("UIVerifyGate"));
		}

		[Fact]
		public void ShortOrWrongCodeIsRefusedAndTermsOpenTheirUrl()
		{
			UIVerifyGate gate = VerifyGate();
			gate.verificationCodeField.text = "12";
			gate.OnVerifyClick();
			Engine.RunFrames(5);
			// The two-digit code is refused before any verify request goes out.
			Assert.Empty(Sent("/player/" + Min + "/verify/"));
			// Adds one to the issued code modulo 10000 and pads it to four digits, so the typed
			// code always differs from the real one but keeps its form: "0999" becomes "1000" and
			// "9999" becomes "0000".
			gate.verificationCodeField.text = ((int.Parse(Server.GetVerificationCode(Min)) + 1) % 10000).ToString("D4");
			gate.OnVerifyClick();
			Until(() => Showing("UIVcodeInvalid"));
			Assert.False(Player.GetInstance().GetIsValidated());
			gate.termsURL = "https://example.com/terms";
			gate.OnTermsClicked();
			Assert.Equal(new[] { gate.termsURL }, Engine.OpenedUrls);
		}

		[Fact]
		public void ResendAsksAgainChargedAfterTheFirst()
		{
			UIVerifyGate gate = VerifyGate();
			for (int n = 2; n <= 3; n++)
			{
				gate.OnResendClick();
				// Waits for each resend to be recorded and its loading window to close before
				// starting the next, so the three requests are recorded in order.
				Until(() => Sent("/player/").Length == n && !Showing("UILoading"));
			}
			// The register request from VerifyGate and the first resend carry first_resend "1".
			// Only the second resend carries "0".
			Assert.Equal(new[] { "1", "1", "0" }, Sent("/player/").Select(r => r.Form["first_resend"]));
			Assert.True(Showing("UIVerifyGate"));
		}

		[Theory]
		[InlineData("logged in", true)]
		[InlineData("continue", true)]
		[InlineData("later", true)]
		[InlineData("declined", false)]
		public void FacebookGateLeadsToTheTutorialCheck(string how, bool menu)
		{
			RegisterGate();
			// Only the declined case makes the Facebook login refuse. The "logged in" case logs in
			// before the check, so the gate is skipped.
			FB.LoginDeclined = how == "declined";
			if (how == "logged in")
				FacebookSocial.Login(null);
			Engine.Frame();
			GameFlow.FacebookCheck();
			Assert.Equal(how != "logged in", Showing("UIFBGate"));
			UIFBGate gate = Get<UIFBGate>("UIFBGate");
			// "later" and "continue" leave through the gate's own buttons. After a declined login,
			// continue keeps the gate up and never reaches the menu or the tutorial load.
			if (how == "later")
				gate.OnMaybeLaterClick();
			else if (how != "logged in")
				gate.OnContinueClick();
			Engine.RunFrames(3);
			Assert.Equal(menu, Showing("UIMenu"));
			Assert.Equal(menu, Player.GetInstance().GetIsTutorialLoaded());
			Assert.Equal(!menu, Showing("UIFBGate"));
			Assert.False(Showing("UILoading"));
		}

		[Fact]
		public void SamplesFetchTheImageAndShowTheServersReply()
		{
			Test test = Scenes.Build("Test", typeof(Test), false).GetComponent<Test>();
			test.url = Server.BaseUrl + "/ads/sample.png";
			// The sample is activated only after its url is set, and it must then load the 64 by
			// 32 image that the server serves.
			test.gameObject.SetActive(true);
			Until(() => test.image.sprite.texture.width == 64);
			Assert.Equal(32, test.image.sprite.texture.height);

			new GameObject("AltitudePlatformMgr", typeof(AltitudePlatformMgr));
			// The sample's register call needs an access token first, so this waits until the
			// token is stored in PlayerPrefs.
			AltitudePlatformMgr.Instance.ApiGetAccessToken();
			Until(() => PlayerPrefs.HasKey(PlatformPrefsTypes.AccessToken));
			InputHandlerExampleScript sample = Scenes.Build("Sample", typeof(InputHandlerExampleScript)).GetComponent<InputHandlerExampleScript>();
			sample.registerPlayer(Min);
			Until(() => sample.txtResult.text != null && sample.txtResult.text.Contains("{\"username\":\"" + Min + "\"}"));
			Assert.NotNull(Server.GetVerificationCode(Min));
		}

		[Fact]
		public void PlatformCallsReachTheServerAndReport()
		{
			AltitudePlatformMgr mgr = new GameObject("AltitudePlatformMgr", typeof(AltitudePlatformMgr)).GetComponent<AltitudePlatformMgr>();
			AltitudePlatformMgr.VerifyResponse? verified = null;
			// Each call starts inside the previous one's callback, so token, create and verify
			// reach the server in that order, and the code read is the one that create made.
			mgr.ApiGetAccessToken(t => mgr.ApiCreateUser(Min, c => mgr.ApiVerifyUser(Min, Server.GetVerificationCode(Min), v => verified = v)));
			Until(() => verified != null);

			AltitudePlatformMgr.SyncResponse? synced = null;
			IList<PlatformNotification> notifications = null;
			mgr.ApiPostPlayer(Min, "{\"coins\":5}", s => synced = s);
			mgr.ApiGetNotifications(Min, n => notifications = n);	// overlaps the post: each callback reads its own reply
			Until(() => synced != null && notifications != null);
			Assert.Equal(AltitudePlatformMgr.SyncResponse.GameDataSuccess, synced);
			Assert.Equal("{\"coins\":5}", Server.GetGameData(Min));

			HTTP.Request refused = null, paid = null;
			// Until the number is paid, the server answers subscribe with 402 and records no
			// subscription. SetPaid lets the second call succeed.
			mgr.ApiSubscribe(r => refused = r);
			Until(() => refused != null);
			Assert.Equal(402, refused.response.status);
			Assert.Equal(SubscriptionState.None, Server.GetSubscription(Min));
			Server.SetPaid(Min);
			mgr.ApiSubscribe(r => paid = r);
			Until(() => paid != null);
			Assert.Contains("HTTP 200", paid.response.Text);
			Assert.Equal(SubscriptionState.Subscribed, Server.GetSubscription(Min));
		}
	}
}
