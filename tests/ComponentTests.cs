// The helper components, each run on objects built for it.
using System.Linq;
using M3;
using PRITANEX;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test builds its own objects, moves the clock with Engine.Skip and lets the components
	/// act with Engine.Frame, then checks what they left.
	/// </summary>
	public class ComponentTests : Host
	{
		/// <summary>
		/// Only x and y are compared, each within 0.3; z is not checked.
		/// </summary>
		static void Near(float x, float y, Vector3 v)
		{
			Assert.Equal(x, v.x, 0.3f);
			Assert.Equal(y, v.y, 0.3f);
		}

		/// <summary>
		/// SetParent with false keeps the local values rather than the world position; a null
		/// parent leaves the object at the root.
		/// </summary>
		static RectTransform Rect(string name, Transform parent = null)
		{
			RectTransform r = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
			r.SetParent(parent, false);
			return r;
		}

		[Fact]
		public void SlicedOverlayFillsTheParentAroundTheCenter()
		{
			SlicedOverlay o = new GameObject("Overlay", typeof(RectTransform), typeof(SlicedOverlay)).GetComponent<SlicedOverlay>();
			((RectTransform)o.transform).sizeDelta = new Vector2(120f, 100f);
			string[] names = { "SW", "S", "SE", "W", "E", "NW", "N", "NE", "Center" };
			RectTransform[] slices = names.Select(n => Rect(n, o.transform)).ToArray();
			(o.sliceSW, o.sliceS, o.sliceSE, o.sliceW, o.sliceE, o.sliceNW, o.sliceN, o.sliceNE, o.sliceCenter) = (slices[0], slices[1], slices[2], slices[3], slices[4], slices[5], slices[6], slices[7], slices[8]);
			// Zero anchors make the offsets plain positions inside the 120 by 100 parent, so the
			// center slice spans x 20 to 70 and y 30 to 80.
			slices[8].anchorMin = slices[8].anchorMax = Vector2.zero;
			slices[8].offsetMin = new Vector2(20f, 30f);
			slices[8].offsetMax = new Vector2(70f, 80f);
			Engine.Frame();
			// Columns split at x 20 and 70, rows at y 30 and 80.
			float[] xs = { 0f, 20f, 70f, 120f }, ys = { 0f, 30f, 80f, 100f };
			// Column and row of each outer slice in the order of names; E (i 4) is column 2, row
			// 1, so it must span (70, 30) to (120, 80).
			int[] col = { 0, 1, 2, 0, 2, 0, 1, 2 }, row = { 0, 0, 0, 1, 1, 2, 2, 2 };
			for (int i = 0; i < 8; i++)
			{
				Assert.Equal(new Vector2(xs[col[i]], ys[row[i]]), slices[i].offsetMin);
				Assert.Equal(new Vector2(xs[col[i] + 1], ys[row[i] + 1]), slices[i].offsetMax);
			}
		}

		[Fact]
		public void BounceTurnsAtTheEndOfEachLeg()
		{
			Engine.Frame();
			Bounce world = new GameObject("World").AddComponent<Bounce>();
			Bounce local = new GameObject("Local").AddComponent<Bounce>();
			local.transform.SetParent(new GameObject("Parent").transform);
			local.transform.parent.position = new Vector3(0f, 50f, 0f);
			local.useLocalPosition = true;
			foreach (Bounce b in new[] { world, local })
				(b.positionB, b.bounceDuration) = (new Vector3(100f, 0f, 0f), 10f);
			Engine.Frame();
			// The skips add up to 2.5, 12.5 and 22.5 s: a quarter of the way out (x 25), a quarter
			// of the way back after turning at 10 s (x 75), then a quarter into the next leg out
			// (x 25).
			foreach (var (skip, x) in new[] { (2.5f, 25f), (10f, 75f), (10f, 25f) })
			{
				Engine.Skip(skip);
				Engine.Frame();
				Near(x, 0f, world.transform.position);
				Near(x, 50f, local.transform.position);
			}
		}

		[Fact]
		public void ProjectileArrivesOnceOnItsEndPosition()
		{
			Engine.Frame();
			ControlledProjectile p = new GameObject("Projectile").AddComponent<ControlledProjectile>();
			p.endPosition = new Vector3(30f, 40f, -10f);
			p.speed = 5f;
			// Straight-line curves; the end is 50 units away in x and y, and at speed 5 the test
			// expects the half-way point (15, 20) after 5 s.
			p.curveX = p.curveY = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			int arrived = 0;
			p.OnEventReached += _ => arrived++;
			Engine.Frame();
			Engine.Skip(5f);
			Engine.Frame();
			Near(15f, 20f, p.transform.position);
			Assert.Equal(0, arrived);
			// Going 0.5 s past the 10 s mark and running three frames checks that it stops exactly
			// on the end, z included, and raises OnEventReached only once.
			Engine.Skip(5.5f);
			Engine.RunFrames(3);
			Assert.Equal(new Vector3(30f, 40f, -10f), p.transform.position);
			Assert.Equal(1, arrived);
		}

		[Fact]
		public void ProgressBarClampsTheFillScale()
		{
			ProgressBar bar = new GameObject("Bar").AddComponent<ProgressBar>();
			bar.fillImage = Rect("Fill").gameObject.AddComponent<Image>();
			bar.fillImage.rectTransform.localScale = new Vector3(1f, 2f, 1f);
			// Each value is clamped to 0..1 both in GetValue and in the fill's x scale, while the
			// y 2 and z 1 set earlier are kept.
			foreach (var (set, shown) in new[] { (-2f, 0f), (0.4f, 0.4f), (3f, 1f) })
			{
				bar.SetValue(set);
				Assert.Equal(shown, bar.GetValue());
				Assert.Equal(new Vector3(shown, 2f, 1f), bar.fillImage.rectTransform.localScale);
			}
		}

		[Fact]
		public void StoreItemCopierFollowsTheNamedStoreItem()
		{
			GameObject storeObject = Scenes.Window("UIStore");
			UIStore store = storeObject.GetComponent<UIStore>();
			store.storeItemPrefab = Scenes.Build("Item", typeof(UIStoreItem));
			store.defaultStoreCategory = "hair";
			storeObject.SetActive(true);
			StoreItemRectTransformCopier copier = Rect("Copier").gameObject.AddComponent<StoreItemRectTransformCopier>();
			copier.itemName = "Bob";
			Engine.Frame();
			// After the named item moves and resizes, one frame is enough for the copier's
			// position and size to match it.
			RectTransform item = (RectTransform)store.GetStoreItemUI("Bob").transform;
			item.position = new Vector3(40f, -20f, 0f);
			item.sizeDelta = new Vector2(80f, 60f);
			Engine.Frame();
			RectTransform r = (RectTransform)copier.transform;
			Assert.Equal(item.position, r.position);
			Assert.Equal(new Vector2(80f, 60f), r.rect.size);
		}

		[Fact]
		public void TransformAnchorKeepsItsTargetUnlessRunOnce()
		{
			foreach (bool once in new[] { false, true })
			{
				GameObject anchor = new GameObject("Anchor");
				// Kept inactive until target and runOnce are set; the test expects the target at
				// (3, 4) on activation, before any frame runs.
				anchor.SetActive(false);
				anchor.transform.position = new Vector3(3f, 4f, 0f);
				TransformAnchor a = anchor.AddComponent<TransformAnchor>();
				(a.target, a.runOnce) = (new GameObject("Target").transform, once);
				anchor.SetActive(true);
				Assert.Equal(new Vector3(3f, 4f, 0f), a.target.position);
				anchor.transform.position = new Vector3(7f, 8f, 0f);
				Engine.Frame();
				// After the anchor moves to (7, 8) and a frame runs, the target follows to x 7,
				// unless runOnce, which leaves it at x 3.
				Assert.Equal(once ? 3f : 7f, a.target.position.x);
			}
		}

		[Fact]
		public void ToggleParametersMirrorsTheToggle()
		{
			GameObject go = new GameObject("Toggle", typeof(Toggle));
			Toggle toggle = go.GetComponent<Toggle>();
			toggle.isOn = true;
			ToggleParameters tp = go.AddComponent<ToggleParameters>();
			// The test adds no Animator itself; "Is On" follows isOn at once, without a frame.
			Animator animator = go.GetComponent<Animator>();
			Assert.True(animator.GetBool("Is On"));
			toggle.isOn = false;
			Assert.False(animator.GetBool("Is On"));
			// An empty onBool stops the mirroring, so the bool keeps its last value, false.
			tp.onBool = "";
			toggle.isOn = true;
			Assert.False(animator.GetBool("Is On"));
		}

		[Fact]
		public void ParticleSystemExpiryDestroysItsObjectOnceTheSystemDies()
		{
			GameObject self = new GameObject("Self", typeof(ParticleSystem));
			GameObject parent = new GameObject("Parent");
			new GameObject("Child", typeof(ParticleSystem)).transform.SetParent(parent.transform);
			GameObject looping = new GameObject("Looping", typeof(ParticleSystem));
			// Only Self's own system and Parent's child system become one-shot with a 10 s
			// duration; Looping's system is left as created.
			foreach (ParticleSystem ps in new[] { self, parent }.Select(go => go.GetComponentInChildren<ParticleSystem>()))
				(ps.loop, ps.duration) = (false, 10f);
			ParticleSystemExpiry none = new GameObject("None").AddComponent<ParticleSystemExpiry>();
			foreach (GameObject go in new[] { self, parent, looping })
				go.AddComponent<ParticleSystemExpiry>();
			Engine.Frame();
			// The expiry on an object without a ParticleSystem is disabled after the first frame,
			// and the last assert shows its object is not destroyed.
			Assert.False(none.enabled);
			Engine.Skip(5f);
			Engine.Frame();
			// A Unity object tests false once destroyed: both are alive at 5 s and gone at 11 s,
			// past the 10 s duration.
			Assert.True(self && parent);
			Engine.Skip(6f);
			Engine.Frame();
			Assert.False(self || parent);
			Assert.True(looping && none);
		}

		[Fact]
		public void TimedAnimationRandomizerPlaysAfterEachDrawnInterval()
		{
			Engine.Frame();
			TimedAnimationRandomizer t = new GameObject("Randomizer", typeof(Animator)).AddComponent<TimedAnimationRandomizer>();
			(t.animator, t.minInterval, t.maxInterval) = (t.GetComponent<Animator>(), 10f, 20f);
			t.stateNames.AddRange(new[] { "Wink", "Wave" });
			Engine.Frame();
			// The drawn interval lies between 10 and 20 s, so 9.5 s is too early and 20.5 s always
			// late enough; the same two steps then repeat for the second play.
			foreach (var (skip, played) in new[] { (9.5f, 0), (11f, 1), (9.5f, 1), (11f, 2) })
			{
				Engine.Skip(skip);
				Engine.Frame();
				Assert.Equal(played, t.animator.playedStates.Count);
			}
			Assert.Subset(t.stateNames.ToHashSet(), t.animator.playedStates.ToHashSet());
		}

		[Fact]
		public void TimeUpCompletesOnItsAnimationEventOrAtOnceWithoutAnimator()
		{
			TimeUp up = new GameObject("TimeUp", typeof(Animator)).AddComponent<TimeUp>();
			up.timeUpStateName = "TimeUp";
			up.PlayAnimation();
			Assert.Equal("TimeUp", up.GetComponent<Animator>().currentStateName);
			Assert.False(up.isAnimationComplete);
			// The message stands in for the animation event; it marks the animation complete and
			// deactivates the object.
			up.gameObject.SendMessage("OnAnimationComplete");
			Assert.True(up.isAnimationComplete);
			Assert.False(up.gameObject.activeSelf);
			TimeUp bare = new GameObject("Bare").AddComponent<TimeUp>();
			// With no Animator, completion is immediate and the object stays active.
			bare.PlayAnimation();
			Assert.True(bare.isAnimationComplete && bare.gameObject.activeSelf);
		}

		[Fact]
		public void GemRectTransformCoversTheGridBlock()
		{
			GemGrid grid = new GameObject("Grid").AddComponent<GemGrid>();
			grid.transform.position = new Vector3(5f, 5f, 0f);
			(grid.xSpacing, grid.ySpacing) = (10f, 12f);
			RectTransform canvas = Rect("Canvas");
			canvas.gameObject.AddComponent<Canvas>();
			GemRectTransform g = Rect("Block", canvas).gameObject.AddComponent<GemRectTransform>();
			(g.canvas, g.gemGrid, g.gridX, g.gridY, g.gridWidth, g.gridHeight) = (canvas.GetComponent<Canvas>(), grid, 1, 2, 2, 1);
			Engine.Frame();
			// Cells (1,2) to (3,3): centers at x 15..35 and y -19..-31; a cell is 10 by 12.
			Assert.Equal(new Vector3(25f, -25f, 0f), g.transform.position);
			// The size spans the outer centers plus one cell: (35 - 15) + 10 = 30 wide and (31 -
			// 19) + 12 = 24 high; the position is their midpoint.
			Assert.Equal(new Vector2(30f, 24f), ((RectTransform)g.transform).sizeDelta);
		}

		[Fact]
		public void SerializableDictionaryKeepsKeysAndValuesPaired()
		{
			SerializableDictionary<string, int> d = new SerializableDictionary<string, int>();
			d.Set("a", 1);
			d.Set("b", 2);
			d.Set("c", 3);
			// Setting an existing key replaces its value in place, so a keeps its first slot;
			// unsetting a missing key changes nothing, and a removed key reads as 0.
			d.Set("a", 4);
			d.Unset("b");
			d.Unset("x");
			Assert.Equal(new[] { "a", "c" }, d.Keys);
			Assert.Equal(new[] { 4, 3 }, d.Values);
			Assert.Equal(3, d.Get("c"));
			Assert.Equal(0, d.Get("b"));
			// A repeated key added straight to the serialized lists: ToDictionary keeps the first
			// pair, so a is still 4 and the count stays 2.
			d.keys.Add("a");
			d.prefabs.Add(9);
			Assert.Equal(4, d.ToDictionary()["a"]);
			Assert.Equal(2, d.ToDictionary().Count);
		}

		[Fact]
		public void PauseTrackerRaisesEachChangeOnce()
		{
			int paused = 0, resumed = 0;
			System.Action p = () => paused++, r = () => resumed++;
			PauseTracker.OnPause += p;
			PauseTracker.OnResume += r;
			PauseTracker.Pause();
			// The second Pause and the second Resume change nothing, so each event fires once.
			PauseTracker.Pause();
			Assert.True(PauseTracker.GetIsPaused());
			PauseTracker.Resume();
			PauseTracker.Resume();
			// PauseTracker is static, so the handlers are removed and the last Resume leaves it
			// unpaused; the pair after removal must not reach the counters.
			PauseTracker.OnPause -= p;
			PauseTracker.OnResume -= r;
			PauseTracker.Pause();
			PauseTracker.Resume();
			Assert.False(PauseTracker.GetIsPaused());
			Assert.Equal((1, 1), (paused, resumed));
		}
	}
}
