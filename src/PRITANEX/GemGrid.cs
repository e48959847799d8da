/*
 * Runs one round's board: gems live in a width-by-height array indexed [x, y], with y counting
 * rows downward, and the array is changed at once while gems animate to their new cells
 * afterwards. A swap is tested on the array, and a matching one starts the Resolve coroutine,
 * which repeats find lines, clear, wait, collapse and wait until no line is left, then rearranges
 * the board if no move remains. The isResolving flag is the shared busy state: it is set before
 * Resolve or ShuffleAndWait starts and cleared when they finish, and Swap, Shuffle and the hints
 * all read it. Initialize must run first, since Update, GetGem and Shuffle do nothing while the
 * array is null. When the TimeTracker reports time up, input stops, the last move settles, and the
 * score is kept before the next screen shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PRITANEX
{
    /// <summary>
    /// The board of a round. Cells count from the top left, rows downward; gems are children of this
    /// transform. It swaps the gems the GemPicker asks for, clears lines of three or more, drops and
    /// refills, makes and fires powerups, shows hints, spawns mystery boxes and ends the round when
    /// the time is up.
    /// </summary>
    public class GemGrid : MonoBehaviour
    {
        /// <summary>
        /// Raised for each swap that makes a match.
        /// </summary>
        public event Action<Gem, Gem> OnGemSwapped;

        /// <summary>
        /// Replaced by the design's size in Initialize; GetGem checks indices against these fields.
        /// </summary>
        public int width = 8;
        public int height = 8;
        /// <summary>
        /// World units per cell, used by both position conversions, copied onto each spawned gem,
        /// and divided into drag distances by GemPicker.
        /// </summary>
        public float xSpacing = 1f;
        public float ySpacing = 1f;

        /// <summary>
        /// When false, UpdateHints keeps idleTime at zero and hides any hint.
        /// </summary>
        public bool hintsEnabled = true;
        // Seconds an idle player waits before a hint shows.
        public float hintDelay = 5f;

        /// <summary>
        /// Caps only the boxes UpdateMysteryBoxes spawns during play; design boxes added in
        /// Initialize do not count. Zero also makes isMysteryBoxRound false.
        /// </summary>
        public int mysteryBoxesToSpawn = 1;
        public GameObject mysteryBoxPrefab;

        // Set for the tutorial; otherwise the board is random.
        [HideInInspector]
        public GemGridDesign design;

        /// <summary>
        /// Each of these may be left empty and stay null; Initialize looks for the first three in
        /// the scene, and every use checks for null.
        /// </summary>
        public ScoreTracker scoreTracker;
        public TimeTracker timeTracker;
        public GemPicker gemPicker;
        public TimeUp timeUp;

        /// <summary>
        /// Indexed [x, y]; a cell is null between ClearGem and the next Collapse.
        /// </summary>
        Gem[,] gems;
        /// <summary>
        /// GetRandomType picks an index of this list uniformly, so every entry has the same chance.
        /// </summary>
        GemType[] weightedGemTypes;

        /// <summary>
        /// The only busy flag; swaps and shuffles are refused while it is true, and EndRound waits
        /// for it to clear.
        /// </summary>
        bool isResolving;
        bool isRoundOver;
        /// <summary>
        /// Increases by one with each spawn, so a gem spawned later always carries a larger
        /// tickSpawned.
        /// </summary>
        int tick;
        /// <summary>
        /// Seconds without a swap or a settled board; reset by Swap, Resolve, ShuffleAndWait and
        /// UpdateHints.
        /// </summary>
        float idleTime;
        List<Gem> hintedGems = new List<Gem>();

        /// <summary>
        /// Maps each gem carrying a box to its box object, which is null when there is no prefab;
        /// ClearGem removes the entry when the gem is cleared.
        /// </summary>
        Dictionary<Gem, GameObject> mysteryBoxes = new Dictionary<Gem, GameObject>();
        bool isMysteryBoxRound;
        int mysteryBoxesSpawned;
        int mysteryBoxesCollected;
        /// <summary>
        /// Advances only on frames that pass the checks in UpdateMysteryBoxes, so it stops once
        /// every box has spawned. It is not the TimeTracker clock. nextMysteryBoxRoll starts at
        /// zero, so the first roll comes on the first eligible frame.
        /// </summary>
        float roundTime;
        float nextMysteryBoxRoll;

        public void Initialize()
        {
            // The type list must be read before any board is built, since CreateRandomTypes and
            // Collapse draw from it.
            weightedGemTypes = GemConfig.GetWeightedGemTypeList();
            if (design != null)
            {
                width = design.width;
                height = design.height;
            }

            if (scoreTracker == null)
                scoreTracker = FindObjectOfType<ScoreTracker>();
            if (timeTracker == null)
                timeTracker = FindObjectOfType<TimeTracker>();
            if (gemPicker == null)
                gemPicker = FindObjectOfType<GemPicker>();
            if (timeTracker != null)
            {
                // Removing before adding means a second Initialize still leaves only one
                // subscription.
                timeTracker.OnTimeIsUp -= OnTimeIsUp;
                timeTracker.OnTimeIsUp += OnTimeIsUp;
            }

            // Both builders return arrays sized by the width and height set above, so the gems
            // array matches them.
            GemType[,] types = design != null ? GetDesignTypes() : CreateRandomTypes();
            gems = new Gem[width, height];
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    // The whole board falls in from one board height above.
                    Spawn(x, y, types[x, y], (height - y) * ySpacing);
                }
            }

            if (design != null && design.mysteryBoxCells != null)
            {
                foreach (int cell in design.mysteryBoxCells)
                {
                    // Design cells are counted row by row: with a width of 8, cell 10 gives x = 2,
                    // y = 1.
                    AddMysteryBox(gems[cell % width, cell / width]);
                }
            }

            BoostsSelected boosts = BoostsSelected.GetCurrent();
            if (boosts != null && boosts.IsBoostActive(BoostType.Powerup))
            {
                // MakePowerup returns without change when PowerupConfig has no Match4 powerup.
                MakePowerup(gems[UnityEngine.Random.Range(0, width), UnityEngine.Random.Range(0, height)], PowerupRequirement.Match4);
            }

            // Rolled once per Initialize; when it fails, UpdateMysteryBoxes spawns nothing for the
            // whole round.
            isMysteryBoxRound = mysteryBoxesToSpawn > 0 && UnityEngine.Random.value < MysteryBoxConfig.Instance.overallChance;

            // Swaps stay refused while the board falls in; Resolve, given no swapped gems, also
            // clears any line a design left on the board and checks that a move exists.
            isResolving = true;
            StartCoroutine(Resolve(null, null));
        }

        public Vector3 GridToWorldPosition(int x, int y)
        {
            // World y is negated: with both spacings at 1, cell (2, 3) sits at the board origin
            // plus (2, -3).
            return transform.position + new Vector3(x * xSpacing, -y * ySpacing);
        }

        public void WorldToGridPosition(Vector3 position, out int x, out int y)
        {
            Vector3 local = position - transform.position;
            // Rounding sends any point within half a cell to that cell: local (1.4, -2.6) gives x
            // = 1, y = 3. Points off the board give indices that GetGem turns into null.
            x = Mathf.RoundToInt(local.x / xSpacing);
            y = Mathf.RoundToInt(-local.y / ySpacing);
        }

        /// <summary>
        /// The gem at a cell, or null outside the board.
        /// </summary>
        public Gem GetGem(int x, int y)
        {
            if (gems == null || x < 0 || y < 0 || x >= width || y >= height)
            {
                return null;
            }
            return gems[x, y];
        }

        /// <summary>
        /// True while a move resolves, the board shuffles or it first falls in; swaps are refused then.
        /// </summary>
        public bool GetIsBusy()
        {
            return isResolving;
        }

        public int GetMysteryBoxesCollected()
        {
            return mysteryBoxesCollected;
        }

        /// <summary>
        /// Swaps two neighbours. A swap that makes no line is undone (the gems switch back); one
        /// that does clears the lines and cascades. Returns whether the swap made a match.
        /// </summary>
        public bool Swap(Gem gemA, Gem gemB)
        {
            // Every refused case returns false before anything changes, so a refused swap leaves
            // no trace.
            if (isResolving || isRoundOver || gemA == null || gemB == null || !gemA.CanBeSwitched ||
                !gemB.CanBeSwitched || !gemA.IsAdjacentTo(gemB))
            {
                return false;
            }

            HideHints();
            idleTime = 0;

            int ax = gemA.GetGridX(), ay = gemA.GetGridY();
            int bx = gemB.GetGridX(), by = gemB.GetGridY();
            // The array is swapped before GetTypes reads it, so the test sees the board after the
            // swap, while SwitchTo only starts the animations.
            gems[ax, ay] = gemB;
            gems[bx, by] = gemA;
            gemA.SwitchTo(bx, by);
            gemB.SwitchTo(ax, ay);

            GemType[,] types = GetTypes();
            // Only the two moved cells are tested, because the board had no line before the swap
            // and any new line must pass through a moved cell.
            if (!IsInLine(types, ax, ay) && !IsInLine(types, bx, by))
            {
                // The array is restored at once while the gems animate back; isResolving stays
                // false, so the player can try again right away.
                gemA.SetWillSwitchBack(true);
                gemB.SetWillSwitchBack(true);
                gems[ax, ay] = gemA;
                gems[bx, by] = gemB;
                Game.GetAudioMgr().PlaySFX(GemConfig.GetSwapFailSFX());
                return false;
            }

            Game.GetAudioMgr().PlaySFX(GemConfig.GetSwapSFX());
            // The flag is set before listeners run, so a swap requested from OnGemSwapped is
            // refused.
            isResolving = true;
            if (OnGemSwapped != null)
            {
                OnGemSwapped(gemA, gemB);
            }
            // Resolve first waits for the SwitchTo animations to end.
            StartCoroutine(Resolve(gemA, gemB));
            return true;
        }

        /// <summary>
        /// Rearranges the gems so that no line is ready-made and a move is left; for the shuffle
        /// button. Ignored while the board is busy.
        /// </summary>
        public void Shuffle()
        {
            if (isResolving || isRoundOver || gems == null)
            {
                return;
            }
            isResolving = true;
            StartCoroutine(ShuffleAndWait());
        }

        IEnumerator ShuffleAndWait()
        {
            // The array holds the new layout as soon as Rearrange returns; the wait only lets the
            // gems finish falling.
            Rearrange();
            yield return StartCoroutine(WaitUntilStill());
            isResolving = false;
            idleTime = 0;
        }

        void Update()
        {
            // Hints and mystery boxes stop for good once the round is over, and while the game is
            // paused.
            if (gems == null || isRoundOver || PauseTracker.GetIsPaused())
            {
                return;
            }

            UpdateHints();
            UpdateMysteryBoxes();
        }

        void OnDestroy()
        {
            if (timeTracker != null)
            {
                timeTracker.OnTimeIsUp -= OnTimeIsUp;
            }
        }

        #region Matching
        IEnumerator Resolve(Gem gemA, Gem gemB)
        {
            // Lines are only looked for after the swap or fall animations end.
            yield return StartCoroutine(WaitUntilStill());

            int cascade = 0;
            int moveScore = 0;
            while (true)
            {
                // Each pass sees the board after the previous collapse, so lines made by falling
                // gems are found as cascades.
                List<List<Gem>> lines = FindLines();
                if (lines.Count == 0)
                {
                    break;
                }

                // Each cascade raises the pitch of the match sound, up to the maximum.
                float pitch = Mathf.Min(GemConfig.GetMatchStartingPitch() + cascade * GemConfig.GetMatchPitchInterval(), GemConfig.GetMatchMaxPitch());
                // The pitch grows with each cascade: with a start of 1, a step of 0.1 and a
                // maximum of 1.2, cascade 0 plays at 1.0, cascade 2 plays at 1.2, and later
                // cascades stay at 1.2.
                Game.GetAudioMgr().PlaySFX(GemConfig.GetMatchSFX(), pitch);

                // The swapped gems are dropped after the first pass, so only the player's own
                // match may place its powerup on a swapped gem; cascades use the middle of the
                // line.
                moveScore += ClearLines(lines, gemA, gemB);
                gemA = gemB = null;

                // The cells stay empty through the burst so the clear can show before gems fall
                // into them.
                yield return new WaitForSeconds(GemConfig.GetBurstDuration());
                Collapse();
                yield return StartCoroutine(WaitUntilStill());
                ++cascade;
            }

            // The alert gets the total of the whole move, cascades included.
            if (moveScore > 0)
            {
                ShowMatchAlert(moveScore);
            }

            int ax, ay, bx, by;
            // If the settled board has no move left, it is rearranged before play resumes.
            if (!FindMove(GetTypes(), out ax, out ay, out bx, out by))
            {
                Rearrange();
                yield return StartCoroutine(WaitUntilStill());
            }

            isResolving = false;
            idleTime = 0;
        }

        IEnumerator WaitUntilStill()
        {
            while (!IsStill())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Only animation state counts here; cleared gems are no longer in the array.
        /// </summary>
        bool IsStill()
        {
            foreach (Gem gem in gems)
            {
                if (gem != null && (gem.GetIsSwitching() || gem.GetIsDropping()))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Every horizontal and vertical run of three or more gems of one type.
        /// </summary>
        List<List<Gem>> FindLines()
        {
            // A gem in both a row line and a column line appears in two lists, and ClearLines
            // merges them. Null cells break runs because SameType is false for null: in a row A A
            // A B B, x = 0 gives end = 3 and a line of three, then x = 3 gives a run of two that
            // is skipped.
            List<List<Gem>> lines = new List<List<Gem>>();
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; )
                {
                    int end = x + 1;
                    while (end < width && SameType(gems[x, y], gems[end, y]))
                        ++end;
                    if (end - x >= 3)
                    {
                        List<Gem> line = new List<Gem>();
                        for (int i = x; i < end; ++i)
                            line.Add(gems[i, y]);
                        lines.Add(line);
                    }
                    x = end;
                }
            }
            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; )
                {
                    int end = y + 1;
                    while (end < height && SameType(gems[x, y], gems[x, end]))
                        ++end;
                    if (end - y >= 3)
                    {
                        List<Gem> line = new List<Gem>();
                        for (int i = y; i < end; ++i)
                            line.Add(gems[x, i]);
                        lines.Add(line);
                    }
                    y = end;
                }
            }
            return lines;
        }

        /// <summary>
        /// Clears the lines: a line of four or five leaves one gem behind as the powerup that
        /// PowerupConfig maps to it, powerups among the cleared gems fire, and the score is added.
        /// Returns the score.
        /// </summary>
        int ClearLines(List<List<Gem>> lines, Gem gemA, Gem gemB)
        {
            // The set merges crossing lines, so each gem is cleared and scored once.
            HashSet<Gem> cleared = new HashSet<Gem>();
            foreach (List<Gem> line in lines)
            {
                cleared.UnionWith(line);
            }

            // Longest lines first, so a five wins over a four that crosses it.
            lines.Sort((a, b) => b.Count.CompareTo(a.Count));
            List<Gem> newPowerups = new List<Gem>();
            foreach (List<Gem> line in lines)
            {
                // Lengths map as 3 to None, 4 to Match4, and 5 or more to Match5; a requirement
                // PowerupConfig leaves empty makes no powerup.
                PowerupRequirement requirement = GetRequirement(line.Count);
                if (requirement == PowerupRequirement.None || PowerupConfig.GetPowerup(requirement) == null)
                    continue;
                // Every gem of a line that made a powerup carries the flag, so a crossing line
                // that shares a gem makes none of its own in this pass.
                if (line.Exists(gem => gem.GetHasSpawnedPowerup()))
                    continue;

                // Unless a swapped gem is in the line, the gem at index Count / 2 is used: index 2
                // for a line of four or of five.
                Gem powerupGem = line.Contains(gemA) ? gemA : line.Contains(gemB) ? gemB : line[line.Count / 2];
                // A gem that is already a powerup is not replaced, and its line makes no new one.
                if (GetPowerupType(powerupGem) != null)
                    continue;

                foreach (Gem gem in line)
                    gem.SetHasSpawnedPowerup(true);
                MakePowerup(powerupGem, requirement);
                newPowerups.Add(powerupGem);
                // The new powerup stays on the board; it is also skipped at 1022, so no firing
                // powerup can clear it in this pass.
                cleared.Remove(powerupGem);
            }

            // Fired powerups may reach other powerups, which fire in turn.
            int score = 0;
            // Only gems newly added to cleared are queued, so each powerup fires once even when
            // several effects reach it.
            Queue<Gem> toFire = new Queue<Gem>();
            foreach (Gem gem in cleared)
            {
                if (GetPowerupType(gem) != null)
                    toFire.Enqueue(gem);
            }
            while (toFire.Count > 0)
            {
                Gem gem = toFire.Dequeue();
                PowerupType type = GetPowerupType(gem);
                // The bonus is added for each powerup fired, on top of the per-gem score below.
                score += type.scoreBonus;
                Game.GetAudioMgr().PlaySFX(type.matchSFX);
                if (type.effectPrefab != null)
                    Instantiate(type.effectPrefab, gem.transform.position, Quaternion.identity);

                foreach (Gem affected in GetAffectedGems(gem, type.effect))
                {
                    // The firing gem's own cell is in its row, column or type set, but cleared.Add
                    // returns false for it, so it is not counted twice.
                    if (affected == null || newPowerups.Contains(affected) || !cleared.Add(affected))
                        continue;
                    if (type.affectedPrefab != null)
                        Instantiate(type.affectedPrefab, affected.transform.position, Quaternion.identity);
                    if (GetPowerupType(affected) != null)
                        toFire.Enqueue(affected);
                }
            }

            // The score popup goes to the mean position of the cleared gems, taken before ClearGem
            // hands them back.
            Vector3 center = Vector3.zero;
            foreach (Gem gem in cleared)
            {
                center += gem.transform.position;
                ClearGem(gem);
            }
            // Max(1, ...) keeps the division away from zero.
            center /= Mathf.Max(1, cleared.Count);
            // A new powerup may make another one in a later line.
            foreach (Gem gem in newPowerups)
            {
                gem.SetHasSpawnedPowerup(false);
            }

            // The per-gem score applies to each gem in cleared: if GemConfig gives 10, five gems
            // and one powerup with a bonus of 50 make 100.
            score += cleared.Count * GemConfig.GetScore();
            if (scoreTracker != null)
            {
                scoreTracker.AddScore(score);
            }
            ShowClearScore(score, center);
            return score;
        }

        static PowerupRequirement GetRequirement(int lineLength)
        {
            if (lineLength >= 5)
                return PowerupRequirement.Match5;
            if (lineLength == 4)
                return PowerupRequirement.Match4;
            return PowerupRequirement.None;
        }

        List<Gem> GetAffectedGems(Gem gem, PowerupEffect effect)
        {
            List<Gem> affected = new List<Gem>();
            int gx = gem.GetGridX(), gy = gem.GetGridY();
            // None adds nothing and returns an empty list.
            switch (effect)
            {
                case PowerupEffect.ClearRow:
                    for (int x = 0; x < width; ++x)
                        affected.Add(gems[x, gy]);
                    break;
                case PowerupEffect.ClearColumn:
                    for (int y = 0; y < height; ++y)
                        affected.Add(gems[gx, y]);
                    break;
                case PowerupEffect.ClearType:
                    // Every gem sharing the powerup gem's type id is listed, the powerup gem
                    // itself included.
                    foreach (Gem other in gems)
                        if (SameType(gem, other))
                            affected.Add(other);
                    break;
                case PowerupEffect.ExtendTime:
                    // Extend time only lengthens the clock; it returns no gems, so it clears
                    // nothing beyond its own line.
                    if (timeTracker != null)
                        timeTracker.AddTime(PowerupConfig.GetExtendTimeDuration());
                    break;
            }
            return affected;
        }

        void MakePowerup(Gem gem, PowerupRequirement requirement)
        {
            PowerupType type = PowerupConfig.GetPowerup(requirement);
            if (type == null)
            {
                return;
            }

            // The gem keeps its type and gains the requirement that made it. The Powerup component
            // is reused when the gem already has one.
            gem.SetType(gem.GetGemType(), requirement);
            Powerup powerup = gem.GetComponent<Powerup>();
            if (powerup == null)
            {
                powerup = gem.gameObject.AddComponent<Powerup>();
            }
            powerup.type = type;
            Game.GetAudioMgr().PlaySFX(PowerupConfig.GetPowerupCreatedSFX());
        }

        static PowerupType GetPowerupType(Gem gem)
        {
            // A Powerup component whose type is null counts as no powerup; ClearGem spends a
            // powerup this way instead of removing the component.
            Powerup powerup = gem.GetComponent<Powerup>();
            return powerup != null ? powerup.type : null;
        }

        /// <summary>
        /// Takes the gem off the board; a mystery box on it is collected, a powerup is spent.
        /// </summary>
        void ClearGem(Gem gem)
        {
            GameObject box;
            // Clearing a boxed gem is the only way a box is collected.
            if (mysteryBoxes.TryGetValue(gem, out box))
            {
                mysteryBoxes.Remove(gem);
                ++mysteryBoxesCollected;
                if (box != null)
                    Destroy(box);
            }

            Powerup powerup = gem.GetComponent<Powerup>();
            if (powerup != null)
            {
                powerup.type = null;
            }

            // The cell is emptied before gem.Clear, and Collapse later fills it.
            gems[gem.GetGridX(), gem.GetGridY()] = null;
            gem.Clear();
        }

        /// <summary>
        /// Gems fall into the gaps below them and new ones fall in from above the board.
        /// </summary>
        void Collapse()
        {
            for (int x = 0; x < width; ++x)
            {
                // toY is the lowest cell not yet filled in this column; existing gems are packed
                // downward from the bottom.
                int toY = height - 1;
                for (int y = height - 1; y >= 0; --y)
                {
                    Gem gem = gems[x, y];
                    if (gem == null)
                        continue;
                    if (y != toY)
                    {
                        // For example, with height 8 and cells 5 and 6 cleared, the gem at 4 moves
                        // to 6, 3 to 5, and so on, and toY ends at 1.
                        gems[x, toY] = gem;
                        gems[x, y] = null;
                        gem.DropTo(x, toY);
                    }
                    --toY;
                }

                for (int y = toY; y >= 0; --y)
                {
                    // New gems start stacked above the top row in the order of their cells: in
                    // that example, y = 1 starts at local y of 1 spacing and y = 0 at 2 spacings.
                    Spawn(x, y, GetRandomType(), (toY + 1 - y) * ySpacing);
                }
            }
        }

        void Spawn(int x, int y, GemType type, float startY)
        {
            Gem gem = GemPool.GetCurrent().Get(type);
            gem.transform.SetParent(transform, false);
            // startY is a local height above the board's top row, which sits at local y 0; DropTo
            // then moves the gem down to its cell.
            gem.transform.localPosition = new Vector3(x * xSpacing, startY);
            gem.xSpacing = xSpacing;
            gem.ySpacing = ySpacing;
            gem.tickSpawned = ++tick;
            gem.SetType(type);
            gem.gameObject.SetActive(true);
            gem.DropTo(x, y, true);
            // The array is set as soon as the gem spawns, so the cell counts as filled while the
            // gem is still falling.
            gems[x, y] = gem;
        }

        void ShowClearScore(int score, Vector3 position)
        {
            UIGemClearScorePool scorePool = UIGemClearScorePool.Current;
            // A zero score shows no popup.
            if (scorePool == null || score <= 0)
            {
                return;
            }

            GameObject scoreObject = scorePool.Get();
            scoreObject.transform.position = position;
            Text text = scoreObject.GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = score.ToString();
            }
        }

        void ShowMatchAlert(int moveScore)
        {
            ScoreConfig.MatchAlert alert = ScoreConfig.GetMatchAlert(moveScore);
            // When ScoreConfig gives no alert for the score, the move gets no voice-over or
            // effect.
            if (alert == null)
            {
                return;
            }

            Game.GetAudioMgr().PlaySFX(alert.voiceOver);
            if (alert.prefab != null)
            {
                Instantiate(alert.prefab, transform.position, Quaternion.identity);
            }
        }
        #endregion

        #region Board layout
        GemType GetRandomType()
        {
            return weightedGemTypes[UnityEngine.Random.Range(0, weightedGemTypes.Length)];
        }

        GemType[,] GetDesignTypes()
        {
            GemType[,] types = new GemType[width, height];
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    // Design ids are looked up in GemConfig cell by cell.
                    types[x, y] = GemConfig.GetGemType(design.GetGemTypeId(x, y));
                }
            }
            return types;
        }

        /// <summary>
        /// A weighted random board with no ready-made line and at least one move.
        /// </summary>
        GemType[,] CreateRandomTypes()
        {
            // allTypes is tried in order when the random type would make a line. The whole board
            // is redrawn until FindMove finds a move.
            GemType[] allTypes = GemConfig.GetGemTypes();
            GemType[,] types = new GemType[width, height];
            int ax, ay, bx, by;
            do
            {
                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        // Cells are filled row by row, so only the cells to the left and above are
                        // set when MakesLine checks this one.
                        types[x, y] = GetRandomType();
                        // Another type always fits: each cell has at most two neighbours to avoid.
                        for (int i = 0; MakesLine(types, x, y) && i < allTypes.Length; ++i)
                        {
                            types[x, y] = allTypes[i];
                        }
                    }
                }
            }
            while (!FindMove(types, out ax, out ay, out bx, out by));
            return types;
        }

        /// <summary>
        /// Puts the same gems on new cells, keeping no ready-made line and leaving a move; they fall
        /// in again from above.
        /// </summary>
        void Rearrange()
        {
            // Hints are hidden first because the hinted gems are about to move.
            HideHints();

            List<Gem> all = new List<Gem>();
            foreach (Gem gem in gems)
            {
                if (gem != null)
                    all.Add(gem);
            }

            GemType[,] types = new GemType[width, height];
            Gem[,] placed = new Gem[width, height];
            int ax, ay, bx, by;
            // Each attempt deals the same gems greedily from a fresh list; a cell with no fitting
            // gem ends the attempt.
            for (int attempt = 0; attempt < 100; ++attempt)
            {
                List<Gem> left = new List<Gem>(all);
                bool isPlaced = true;
                for (int y = 0; y < height && isPlaced; ++y)
                {
                    for (int x = 0; x < width && isPlaced; ++x)
                    {
                        isPlaced = false;
                        // A random starting index in what is left makes each attempt deal
                        // differently.
                        int start = UnityEngine.Random.Range(0, left.Count);
                        for (int i = 0; i < left.Count; ++i)
                        {
                            Gem gem = left[(start + i) % left.Count];
                            types[x, y] = gem.GetGemType();
                            // As in CreateRandomTypes, only the cells to the left and above are
                            // checked, since later cells are still unplaced.
                            if (!MakesLine(types, x, y))
                            {
                                placed[x, y] = gem;
                                left.Remove(gem);
                                isPlaced = true;
                                break;
                            }
                        }
                    }
                }
                if (isPlaced && FindMove(types, out ax, out ay, out bx, out by))
                {
                    break;
                }
                // After the last failed attempt the gems are simply dealt in order.
                for (int i = 0; i < all.Count && attempt == 99; ++i)
                {
                    // Gems are dealt row by row: with a width of 8, gem 10 goes to cell (2, 1).
                    placed[i % width, i / width] = all[i];
                }
            }

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    Gem gem = placed[x, y];
                    gems[x, y] = gem;
                    // Every gem is lifted one board height above its cell, so the whole board
                    // falls in again.
                    gem.transform.localPosition = new Vector3(x * xSpacing, (height - y) * ySpacing);
                    gem.DropTo(x, y, true);
                }
            }
        }

        GemType[,] GetTypes()
        {
            GemType[,] types = new GemType[width, height];
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    // Empty cells map to null, which SameType treats as matching nothing.
                    types[x, y] = gems[x, y] != null ? gems[x, y].GetGemType() : null;
                }
            }
            return types;
        }

        static bool SameType(GemType a, GemType b)
        {
            // Types are compared by id.
            return a != null && b != null && a.id == b.id;
        }

        static bool SameType(Gem a, Gem b)
        {
            return a != null && b != null && SameType(a.GetGemType(), b.GetGemType());
        }

        /// <summary>
        /// Whether the cell ends a line with the two cells left of it or above it.
        /// </summary>
        static bool MakesLine(GemType[,] types, int x, int y)
        {
            // This looks only left and above because both boards are filled in row order. A cell
            // that only completes a line to its right or below is caught when that later cell is
            // checked.
            return (x >= 2 && SameType(types[x, y], types[x - 1, y]) && SameType(types[x, y], types[x - 2, y])) ||
                (y >= 2 && SameType(types[x, y], types[x, y - 1]) && SameType(types[x, y], types[x, y - 2]));
        }

        /// <summary>
        /// Whether the cell is part of a line of three or more.
        /// </summary>
        static bool IsInLine(GemType[,] types, int x, int y)
        {
            // The run counts the cell plus equal neighbours on both sides: in a row B A [A] A, the
            // cell at x = 2 finds one A to the left and one to the right, a run of three.
            int w = types.GetLength(0), h = types.GetLength(1);
            int run = 1;
            for (int i = x - 1; i >= 0 && SameType(types[x, y], types[i, y]); --i) ++run;
            for (int i = x + 1; i < w && SameType(types[x, y], types[i, y]); ++i) ++run;
            if (run >= 3)
                return true;
            run = 1;
            for (int i = y - 1; i >= 0 && SameType(types[x, y], types[x, i]); --i) ++run;
            for (int i = y + 1; i < h && SameType(types[x, y], types[x, i]); ++i) ++run;
            return run >= 3;
        }

        /// <summary>
        /// Finds a swap of two neighbours that makes a line.
        /// </summary>
        static bool FindMove(GemType[,] types, out int ax, out int ay, out int bx, out int by)
        {
            // Only the right and lower neighbour are tried, which covers each adjacent pair once.
            // The array is swapped in place and restored before each check ends, so callers get it
            // back unchanged. The first move in row order wins; the outputs are -1 when none
            // exists.
            int w = types.GetLength(0), h = types.GetLength(1);
            for (int y = 0; y < h; ++y)
            {
                for (int x = 0; x < w; ++x)
                {
                    for (int d = 0; d < 2; ++d)
                    {
                        int nx = x + (d == 0 ? 1 : 0), ny = y + (d == 1 ? 1 : 0);
                        if (nx >= w || ny >= h)
                            continue;

                        GemType t = types[x, y];
                        types[x, y] = types[nx, ny];
                        types[nx, ny] = t;
                        bool isMove = IsInLine(types, x, y) || IsInLine(types, nx, ny);
                        types[nx, ny] = types[x, y];
                        types[x, y] = t;

                        if (isMove)
                        {
                            ax = x; ay = y; bx = nx; by = ny;
                            return true;
                        }
                    }
                }
            }
            ax = ay = bx = by = -1;
            return false;
        }
        #endregion

        #region Hints
        void UpdateHints()
        {
            // With no picker, the player counts as able to play.
            bool canPlay = gemPicker == null || gemPicker.enabled;
            if (!hintsEnabled || isResolving || !canPlay)
            {
                idleTime = 0;
                HideHints();
                return;
            }

            idleTime += Time.deltaTime;
            // A shown hint stays until HideHints clears the list, so FindMove runs once per idle
            // stretch instead of every frame.
            if (idleTime < hintDelay || hintedGems.Count > 0)
            {
                return;
            }

            int ax, ay, bx, by;
            if (FindMove(GetTypes(), out ax, out ay, out bx, out by))
            {
                // The hinted gems are the two cells FindMove would swap.
                hintedGems.Add(gems[ax, ay]);
                hintedGems.Add(gems[bx, by]);
                foreach (Gem gem in hintedGems)
                {
                    gem.ShowHint();
                }
            }
        }

        void HideHints()
        {
            foreach (Gem gem in hintedGems)
            {
                // Gems can be null here once the scene tears down.
                if (gem != null)
                    gem.HideHint();
            }
            hintedGems.Clear();
        }
        #endregion

        #region Mystery boxes
        /// <summary>
        /// While the clock runs, once a second a gem may turn into a mystery box, by the chance
        /// MysteryBoxConfig gives for the time played, up to mysteryBoxesToSpawn.
        /// </summary>
        void UpdateMysteryBoxes()
        {
            // Boxes spawn only while the clock is running and not yet up.
            if (!isMysteryBoxRound || mysteryBoxesSpawned >= mysteryBoxesToSpawn || timeTracker == null ||
                !timeTracker.enabled || timeTracker.GetIsTimeUp())
            {
                return;
            }

            roundTime += Time.deltaTime;
            if (roundTime < nextMysteryBoxRoll)
            {
                return;
            }
            // At most one roll per second of roundTime, however many frames pass.
            nextMysteryBoxRoll = roundTime + 1f;

            // The roll passes when the random value falls below the chance MysteryBoxConfig gives
            // for roundTime.
            if (UnityEngine.Random.value >= MysteryBoxConfig.Instance.GetChanceToSpawn(roundTime))
            {
                return;
            }

            List<Gem> candidates = new List<Gem>();
            foreach (Gem gem in gems)
            {
                // A box goes only on a gem that is not cleared, is not a powerup and carries no
                // box.
                if (gem != null && !gem.GetIsCleared() && GetPowerupType(gem) == null && !mysteryBoxes.ContainsKey(gem))
                    candidates.Add(gem);
            }
            if (candidates.Count > 0)
            {
                AddMysteryBox(candidates[UnityEngine.Random.Range(0, candidates.Count)]);
                // A roll that finds no candidate does not use up one of the boxes.
                ++mysteryBoxesSpawned;
            }
        }

        void AddMysteryBox(Gem gem)
        {
            // Without a prefab the gem is still tracked, so clearing it still counts as a
            // collected box.
            GameObject box = null;
            if (mysteryBoxPrefab != null)
            {
                box = Instantiate(mysteryBoxPrefab);
                // The box is parented to the gem so it falls and moves with it.
                box.transform.SetParent(gem.transform, false);
            }
            mysteryBoxes[gem] = box;
            Game.GetAudioMgr().PlaySFX(PowerupConfig.GetMysteryBoxAppearedSFX());
        }
        #endregion

        #region Round end
        void OnTimeIsUp()
        {
            // Repeated time-up events are ignored. Once isRoundOver is set, Swap, Shuffle and
            // Update refuse to act.
            if (isRoundOver)
            {
                return;
            }
            isRoundOver = true;
            if (gemPicker != null)
            {
                gemPicker.enabled = false;
            }
            HideHints();
            StartCoroutine(EndRound());
        }

        /// <summary>
        /// Lets the last move settle, plays TimeUp, keeps the score and shows the mystery box when
        /// one was collected, else the game over screen.
        /// </summary>
        IEnumerator EndRound()
        {
            // Waiting lets cascade scores from the last move reach the tracker before the score is
            // kept.
            while (isResolving)
            {
                yield return null;
            }

            if (timeUp != null)
            {
                // The flag is reset before the animation plays, so the wait below lasts until
                // TimeUp sets it again.
                timeUp.isAnimationComplete = false;
                timeUp.gameObject.SetActive(true);
                timeUp.PlayAnimation();
                while (!timeUp.isAnimationComplete)
                {
                    yield return null;
                }
            }

            // The score is kept only here, after the last move has settled.
            if (scoreTracker != null)
            {
                scoreTracker.KeepScore();
            }

            // Collecting any box at all sends the player to the mystery box screen in place of the
            // game over screen.
            Game.GetUIMgr().Show(mysteryBoxesCollected > 0 ? "UIMysteryBox" : "UIGameOver");
        }
        #endregion
    }
}
