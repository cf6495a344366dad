/*
 * Holds the logical grid of a match-three level. It parses a map string into Field objects indexed
 * by position, links each field to its jewel in the jewels dictionary, marks bottom-most fields
 * and open sides, and picks random jewels for pre-level boosters. CheckMapForMatches flood-fills
 * same-coloured groups from every occupied field, reduces each group to a straight run or a
 * five-field L/T shape, and hands it to KillJewelsOnFields, which clears jewels or turns one of
 * them into a bomb, fiery jewel or colour box depending on size and shape. CheckMapForHints reuses
 * the same group search with runs of two to find a jewel that is one swap away from a match, and
 * SanitizeMapForMatches recolours runs instead of killing them. Field ids are indices into fields,
 * fieldsIds maps (x, y) to those ids, and each jewel's fieldId links back; kills clear the field
 * side with SetJewelId(-1), so later scans in the same pass skip that field.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using _BuildSystem.Scripts;
using _BuildSystem.Scripts._Plugins._BaseScripts;

public class LevelMap
{
    /// <summary>
    /// Indexed as [x, y], that is [column, row]. Each cell holds the index into fields of the field
    /// parsed at that position. The array is allocated once, from the first row parsed in Init.
    /// </summary>
    public int[,] fieldsIds;
    /// <summary>
    /// Fields in parse order, row by row and left to right. A field's position in this list equals
    /// its id, so GetFieldById and fields[id] are interchangeable.
    /// </summary>
    public List<Field> fields;
    /// <summary>
    /// Keyed by jewel id. Each jewel's fieldId points back into fields, and the field's JewelId()
    /// points forward to this key.
    /// </summary>
    public Dictionary<int, Jewel> jewels;
    /// <summary>
    /// Jewel ids chosen at load for pre-level boosters, each mapped to the type recorded for it.
    /// Rebuilt on every Init.
    /// </summary>
    public Dictionary<int, JewelTypes> toBoostersList;

    /// <summary>
    /// Deep snapshots taken by SaveStateToBackup and consumed by ResetStateFromBackup; null until
    /// the first save.
    /// </summary>
    private List<Field> fieldsBackup;
    private Dictionary<int, Jewel> jewelsBackup;

    /// <summary>
    /// Created empty in Init; nothing in this class fills it.
    /// </summary>
    public Dictionary<int, JewelManager> jewelsManagers;

    /// <summary>
    /// mapWidth is the cell count of the first parsed row, and mapHeight is the number of
    /// comma-separated rows.
    /// </summary>
    public int mapWidth, mapHeight;
    /// <summary>
    /// Number of fields that held a jewel when the map was parsed.
    /// </summary>
    public int activeFields;
    /// <summary>
    /// Ten percent of activeFields, rounded to the nearest integer; computed at the end of Init.
    /// </summary>
    public int fieldsForWeapon;

    /// <summary>
    /// Jewel ids of the amulets present when the map was parsed.
    /// </summary>
    public List<int> amulets;

    /// <summary>
    /// Cascade counter used to pick the rising match sound. Within this class it starts at 1 and is
    /// only ever incremented, once per CheckMapForMatches call that changed the board.
    /// </summary>
    public int currentMatchesStep = 1;

    /// <summary>
    /// Does nothing; Init must be called before most members are used, because the collections are
    /// null until then.
    /// </summary>
    public LevelMap()
    {
    }

    /// <summary>
    /// Rows are separated by commas and cells within a row by single spaces. Any earlier content of
    /// fields, jewels, jewelsManagers and amulets is discarded, but activeFields and fieldsIds are
    /// not reset here. Because fieldsIds is only allocated while it is still null, a LevelMap is
    /// effectively parsed once.
    /// </summary>
    public void Init(string map)
    {
        fields = new List<Field>(); // all fields list
        jewels = new Dictionary<int, Jewel>();
        jewelsManagers = new Dictionary<int, JewelManager>();
        amulets = new List<int>();
        string[] mapLines = map.Split(',');
        if (mapLines == null || mapLines.Length < 1)
        {
            UDebug.LogError("map layout format error! map = " + map);
            return;
        }
        for (int line = 0; line < mapLines.Length; line++)
        {
            string[] symbols = mapLines[line].Trim().Split(' ');
            if (symbols == null || symbols.Length < 1)
            {
                UDebug.LogError("map layout format error! mapLines[" + line + "] = " + mapLines[line]);
                continue;
            }
            // finally, when fieldsIds is constructed, the id that field map has inside is global id for all level
            if (fieldsIds == null)
            {
                // Every row must have no more cells than the first one; a longer row makes
                // fieldsIds[i, line] throw IndexOutOfRangeException.
                mapWidth = symbols.Length;
                mapHeight = mapLines.Length;
                fieldsIds = new int[mapWidth,mapHeight];
            }
            for (int i = 0; i < symbols.Length; i++)
            {
                // A symbol that Field.InitField cannot turn into a field is logged and skipped, so
                // it gets no id and no entry in fields.
                Field field = Field.InitField(symbols[i]);
                if (field != null)
                {
                    fields.Add(field);
                    // fields.Count - 1 is the index just added, which makes the id, the list
                    // position and the fieldsIds entry the same number.
                    fieldsIds[i, line] = fields.Count - 1;
                    field.id = fieldsIds[i, line];
                    field.x = i;
                    field.y = line;
                    if (field.JewelId() >= 0 )
                    {
                        // The indexer throws KeyNotFoundException unless the jewels dictionary
                        // already holds an entry for the id this field reports at this point.
                        jewels[field.JewelId()].fieldId = field.id;
                        activeFields++;
                        if (jewels[field.JewelId()].jewelType == JewelTypes.amulet)
                        {
                            amulets.Add(field.JewelId());
                        }
                    }
                    
                }
                else
                {
                    UDebug.LogError("map layout format error! symbols[" + line + "] = " + symbols[i]);
                }
            }
        }
        // This second pass runs only once the whole grid is placed, because borders and finisher
        // status look up neighbouring cells by coordinates.
        for (int i = 0; i < fields.Count; i++)
        {
            if (fields[i].exists)
            {
                InitFieldBorders(i);
                if (IsFieldFinisher(i))
                {
                    fields[i].finisher = true;
                }
            }
        }

        toBoostersList = new Dictionary<int, JewelTypes>();
        // The flag is cleared straight away, so the booster is applied to one load only. The loop
        // draws random jewel ids until it finds one that is a plain standard jewel (no locks, not
        // frozen, fiery, blocked or a bomb) that is not already chosen.
        if (GameController.Instance.colorBoxBoost)
        {
            GameController.Instance.colorBoxBoost = false;
            bool found = false;
            do
            {
                // Random.Range with int arguments excludes its upper bound, so Count lets the last
                // jewel id be picked. The loop assumes the jewel ids run from 0 to Count-1.
                int k = Random.Range(0, jewels.Count);
                // On level 8 the draw is replaced by the fixed id 60, so that jewel must pass the
                // test below or the loop never ends.
                if (GameLevelController.Instance.levelId == 8)
                {
                    k = 60;
                }

                // This direct indexer throws if k is not a key. The star-bomb loop below uses
                // GetJewelById instead, which logs an error, returns null and lets the loop draw
                // again.
                Jewel jj = jewels[k];
                if (jj.jewelType == JewelTypes.standart && jj.locks < 1 && !jj.frozen && !jj.fiery && !jj.blocked && !jj.bomb && !toBoostersList.ContainsKey(k))
                {
                    toBoostersList.Add(k,JewelTypes.colorbox);
                    found = true;
                }
            } while (!found);
        }
        // Same selection rules as the colour box, but it repeats until three distinct jewels are
        // chosen. The ContainsKey test also keeps these picks apart from the colour-box pick.
        if (GameController.Instance.starBombBoost)
        {
            GameController.Instance.starBombBoost = false;
            int n = 0;
            do
            {
                int k = Random.Range(0, jewels.Count);
                // On level 26 the draw is limited to ids from 30 up to Count - 1.
                if (GameLevelController.Instance.levelId == 26)
                {
                    k = Random.Range(30, jewels.Count);
                }
                Jewel jj = GetJewelById(k);
                if (jj != null && jj.jewelType == JewelTypes.standart && jj.locks < 1 && !jj.frozen && !jj.fiery && !jj.blocked && !jj.bomb && !toBoostersList.ContainsKey(k))
                {
                    // The jewel is recorded with the standart type, unlike the colour-box entry
                    // above.
                    toBoostersList.Add(k,JewelTypes.standart);
                    n ++;
                }
            } while (n < 3);
        }

        // Example: 73 active fields gives 73 / 100 * 10 = 7.3, which rounds to 7; 64 gives 6.4,
        // which rounds to 6.
        fieldsForWeapon = Mathf.RoundToInt(((float)activeFields) / 100 * 10); // 10%
    }

    /// <summary>
    /// Overlays a second map string with the same layout as the level map. Each cell that parses as
    /// an integer from 1 to 6 forces the colour (visualType) of the jewel already on that cell. Any
    /// other symbol, and any cell without a field or jewel, is ignored.
    /// </summary>
    public void InitTutor(string map)
    {
        string[] mapLines = map.Split(',');
        if (mapLines == null || mapLines.Length < 1)
        {
            UDebug.LogError("map layout format error! map = " + map);
            return;
        }
        for (int line = 0; line < mapLines.Length; line++)
        {
            string[] symbols = mapLines[line].Trim().Split(' ');
            if (symbols == null || symbols.Length < 1)
            {
                UDebug.LogError("map layout format error! mapLines[" + line + "] = " + mapLines[line]);
                continue;
            }
            for (int i = 0; i < symbols.Length; i++)
            {
                // Cells beyond mapWidth or mapHeight return null here, so a wider overlay does not
                // throw.
                Field fl = GetFieldByCoordinates(i, line);
                if (fl != null && fl.JewelId() > -1)
                {
                    Jewel jj = GetJewelById(fl.JewelId());
                    int fixedType = -1;
                    if (int.TryParse(symbols[i], out fixedType))
                    {
                        if (fixedType > 0 && fixedType < 7)
                        {
                            jj.visualType = fixedType;
                        }
                    }
                }
            }
        }
    }

    #region === GETTERS ===
    /// <summary>
    /// Returns null when (x, y) is outside the grid or the field there does not exist. Callers can
    /// therefore probe neighbours at x±1 or y±1 without checking bounds first.
    /// </summary>
    public Field GetFieldByCoordinates(int x, int y)
    {
        if (x < 0 || y < 0)
        {
            return null;
        }
        if (x > mapWidth-1 || y > mapHeight-1)
        {
            return null;
        }
            
        int i = fieldsIds[x, y];
        if (!fields[i].exists)
        {
            return null;
        }

        return fields[i];
    }
    
    /// <summary>
    /// Ids outside 0..fields.Count-1 are logged and give null.
    /// </summary>
    public Field GetFieldById(int fieldId)
    {
        if (fieldId < 0 || fieldId >= fields.Count)
        {
            UDebug.LogError("Error. fieldId [" + fieldId + "] is not found");
            return null;
        }
        return fields[fieldId];
    }

    /// <summary>
    /// Returns the local position of the field's view transform, or Vector3.zero with an error log
    /// for an unknown id.
    /// </summary>
    public Vector3 GetFieldPosition(int fieldId)
    {
        if (fieldId < 0 || fieldId >= fields.Count)
        {
            UDebug.LogError("Error. fieldId [" + fieldId + "] is not found");
            return Vector3.zero;
        }
        return fields[fieldId].fManager.tr.localPosition;
    }
    
    /// <summary>
    /// hideWarning only suppresses the log; a missing id still gives null.
    /// </summary>
    public Jewel GetJewelById(int jewelId, bool hideWarning = false)
    {
        if (!jewels.ContainsKey(jewelId))
        {
            if (!hideWarning)
                UDebug.LogError("Error. jewelId [" + jewelId + "] is not found");
            return null;
        }
        return jewels[jewelId];
    }
    
    /// <summary>
    /// Unlike GetFieldById there is no range check, so fieldId must be a valid index into fields. A
    /// field without a jewel gives null without logging.
    /// </summary>
    public Jewel GetJewelByFieldId(int fieldId)
    {
        if (fields[fieldId].JewelId() < 0)
        {
            return null;
        }
        return GetJewelById(fields[fieldId].JewelId());
    }
    /// <summary>
    /// Follows the jewel's fieldId back to its field; null if the jewel id is unknown.
    /// </summary>
    public Field GetFieldByJewelId(int jewelId)
    {
        Jewel jewel = GetJewelById(jewelId);
        if (jewel == null)
        {
            return null;
        }
        return GetFieldById(jewel.fieldId);
    }
    /// <summary>
    /// Returns the field of whichever amulet the dictionary enumerates first, or -1 when there is
    /// none.
    /// </summary>
    public int GetFieldIdWithAmulet()
    {
        foreach (var jewel in jewels)
        {
            if (jewel.Value != null && jewel.Value.jewelType == JewelTypes.amulet)
            {
                return jewel.Value.fieldId;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the field of the first colour box found in enumeration order, or -1.
    /// </summary>
    public int GetFieldIdWithColorBox()
    {
        foreach (var jewel in jewels)
        {
            if (jewel.Value != null && jewel.Value.jewelType == JewelTypes.colorbox)
            {
                return jewel.Value.fieldId;
            }
        }
        return -1;
    }
    /// <summary>
    /// Only standard jewels with at least one lock count; returns -1 when none is found.
    /// </summary>
    public int GetFieldIdWithLock()
    {
        foreach (var jewel in jewels)
        {
            if (jewel.Value != null && jewel.Value.jewelType == JewelTypes.standart && jewel.Value.locks > 0)
            {
                return jewel.Value.fieldId;
            }
        }
        return -1;
    }
    /// <summary>
    /// Collects every standard jewel flagged as a bomb; the list is empty rather than null when
    /// there are none.
    /// </summary>
    public List<int> GetFieldIdsWithBomb()
    {
        List<int> list = new List<int>();
        foreach (var jewel in jewels)
        {
            if (jewel.Value != null && jewel.Value.jewelType == JewelTypes.standart && jewel.Value.bomb)
            {
                list.Add(jewel.Value.fieldId);
            }
        }
        return list;
    }

    #endregion

    /// <summary>
    /// For every occupied field it flood-fills the same-coloured group. Any group of two or more is
    /// reduced to its longest straight run, which is kept as a candidate pair. The pairs are then
    /// tried in random order, and the first one that CheckPairForMatch can extend with a
    /// same-coloured draggable jewel one swap away is returned. The result is the pair's fields
    /// plus that jewel's field; null means no hint exists.
    /// </summary>
    public List<Field> CheckMapForHints()
    {
        List<List<Field>> pairs = new List<List<Field>>();
        for (int i = 0; i < fields.Count; i++)
        {
            if (fields[i].JewelId() == -1)
            {
                continue;
            }

            // Each field of a group rebuilds the same group, so the same pair can appear several
            // times in the list; this only weights the shuffle.
            List<Field> matchedFields = GetFieldsByJewelAffected(fields[i].id);
            if (matchedFields != null && matchedFields.Count >= 2)
            {
                List<Field> pair = GetMatchPair(matchedFields);
                if (pair != null && pair.Count >= 2)
                {
                    pairs.Add(pair);
                }
            }
        }
        UDebug.Log("pairs.Count = " + pairs.Count);
        if (pairs.Count == 0)
        {
            return null;
        }
        // Shuffle is the list extension method in Extensions. The random order decides
        // which valid hint is returned.
        pairs.Shuffle();
        for (int i = 0; i < pairs.Count; i++)
        {
            UDebug.Log("Shuffled i = " + i);
            List<Field> res = CheckPairForMatch(pairs[i]);
            if (res != null)
            {
                return res;
            }
        }
        return null;
    }

    /// <summary>
    /// Scans every field once. For each group of three or more same-coloured jewels it kills the
    /// best shape found, playing a sound chosen by currentMatchesStep. While scanning it notes
    /// whether any frozen or locked jewels remain, and collects amulets sitting on finisher fields.
    /// current and neighbor are the two swapped fields; they are used only to place the bomb of a
    /// four-match. Returns true when anything was killed or an amulet was freed.
    /// </summary>
    public bool CheckMapForMatches(Field current = null, Field neighbor = null)
    {
        bool changes = false;
        bool frozenPresented = false;
        bool lockPresented = false;
        List<Jewel> amuletToFree = new List<Jewel>();
        for (int i = 0; i < fields.Count; i++)
        {
            if (fields[i].JewelId() == -1)
            {
                continue;
            }

            // Clears a field that points at a jewel id no longer present in jewels, so later
            // lookups in this pass treat it as empty.
            if (GetJewelById(fields[i].JewelId()) == null)
            {
                fields[i].SetJewelId(-1);
            }

            // amulet
            if (fields[i].finisher)
            {
                // Finisher fields are only checked after the clean-up above, so GetJewelById can
                // return null here for a field that was just cleared.
                Jewel j = GetJewelById(fields[i].JewelId());
                // The jewel lookup is repeated after the clean-up above, so j is null for a field
                // that was just cleared.
                if (j != null && j.jewelType == JewelTypes.amulet)
                {
                    amuletToFree.Add(j);
                }
            }

            Jewel jj = GetJewelById(fields[i].JewelId());
            if (jj != null)
            {
                if (jj != null && jj.frozen)
                {
                    frozenPresented = true;
                }

                if (jj != null && jj.locks > 0)
                {
                    lockPresented = true;
                }
            }


            // Groups are looked up against the board as it is at this moment, so kills made for
            // earlier fields in this loop are already visible and those jewels are skipped.
            List<Field> matchedFields = GetFieldsByJewelAffected(fields[i].id);
            if (matchedFields != null && matchedFields.Count >= 3)
            {
                List<Field> matchedValue = GetMatchValue(matchedFields);
                if (matchedValue != null && matchedValue.Count >= 3)
                {
                    // Steps 1 to 5 each have their own sound, and step 6 and above all share the
                    // last one. For example, the third consecutive changing call plays
                    // game_match3_p3.
                    if (currentMatchesStep == 1)
                    {
                        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p1);
                    } else if (currentMatchesStep == 2)
                    {
                        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p2);
                    } else if (currentMatchesStep == 3)
                    {
                        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p3);
                    } else if (currentMatchesStep == 4)
                    {
                        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p4);
                    } else if (currentMatchesStep == 5)
                    {
                        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p5);
                    }
                    else
                    {
                        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p6);
                    }
                    
                    // matchedValue is an ordered shape from GetMatchValue, so its index 2 is the
                    // corner or centre when the shape has five fields.
                    KillJewelsOnFields(matchedValue, current, neighbor);
                    changes = true;
                }
            }
        }

        // When no frozen jewel (or no locked jewel) was seen during the scan, the matching
        // on-demand booster is switched off.
        if (!frozenPresented)
        {
            GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.breakice, false);
        }
        if (!lockPresented)
        {
            GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.unlock, false);
        }

        UDebug.LogWarning("JewelsController.Instance.inReposition = " + JewelsController.Instance.inReposition);
        // Amulets on finisher fields are collected only while something is moving: a match in this
        // pass, a reposition in progress, or booster swap mode. A settled board therefore leaves
        // them in place until the next change.
        if (changes || JewelsController.Instance.inReposition || JewelsController.Instance.boosterSwapMode)
        {
            if (amuletToFree.Count > 0)
            {
                // Freeing an amulet counts as a change and resets the idle timers and the current
                // hint, just as a match does.
                changes = true;
                JewelsController.Instance.hintJewelIds = null;
                JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
                JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
                for (int j = 0; j < amuletToFree.Count; j++)
                {
                    Jewel jj = amuletToFree[j];
                    Field ff = GetFieldById(jj.fieldId);
                    GameLevelController.Instance.keyPartsCollected++;
                    FreeAmulet(ff, jj);
                    AddScores(ff.fManager.tr.localPosition, Config.amulet_piece_getting_score);
                    // Collecting the last key part disables touch input.
                    if (GameLevelController.Instance.keyPartsCollected == GameLevelController.Instance.keyParts)
                    {
                        GameLevelController.Instance.touchAllowed = false;
                    }
                }
            }
        }

        // The counter advances once per changing call, not once per match, so one pass with two
        // separate matches still moves up a single sound step.
        if (changes)
        {
            currentMatchesStep ++;
        }
        return changes;
    }

    // Check if map has any match on start to remove it by color change for some of 3th or more match
    public bool SanitizeMapForMatches()
    {
        // Uses the same detection as CheckMapForMatches but recolours the second and third fields
        // of each shape instead of killing them. The new colours are random, so they can form a
        // new run; a true result means the board changed and may need another pass.
        bool changes = false;
        for (int i = 0; i < fields.Count; i++)
        {
            if (fields[i].JewelId() == -1)
            {
                continue;
            }

            List<Field> matchedFields = GetFieldsByJewelAffected(fields[i].id);
            if (matchedFields != null && matchedFields.Count >= 3)
            {
                List<Field> matchedValue = GetMatchValue(matchedFields);
                if (matchedValue != null && matchedValue.Count >= 3)
                {
                    FixJewelsOnFields(matchedValue);
                    changes = true;
                }
            }
        }

        return changes;
    }

    /// <summary>
    /// Clears the isNew and isUsed flags on every jewel. Both flags make a jewel invisible to match
    /// and group searches until this is called.
    /// </summary>
    public void ResetJewelsList()
    {
        foreach (KeyValuePair<int, Jewel> j in jewels)
        {
            Jewel jj = j.Value;
            jj.isNew = false;
            jj.isUsed = false;
        }
    }
    
    #region === PRIVATES
    /// <summary>
    /// A field is a finisher when no existing field lies below it in its column, that is at a
    /// larger y. The loop goes up to y == mapHeight, which GetFieldByCoordinates simply reports as
    /// null.
    /// </summary>
    private bool IsFieldFinisher(int id)
    {
        int x = fields[id].x;
        int y = fields[id].y;
        bool lastInRow = true;

        for (int i = y + 1; i <= mapHeight; i++)
        {
            Field overlapField = GetFieldByCoordinates(x, i);
            if (overlapField != null && overlapField.exists)
            {
                return false;
            }
        }
        return lastInRow;
    }

    /// <summary>
    /// Plays the flying-part sound, starts the amulet animation from the field's world position,
    /// destroys the jewel's view and empties the field in the logical map. The jewel entry itself
    /// stays in jewels.
    /// </summary>
    public void FreeAmulet(Field f, Jewel j)
    {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_flying_amulet_part);
        GameLevelController.Instance.playArea.amuletManager.AnimateAmulet(j.visualType, fields[f.id].fManager.tr.position);
        j.jManager.Kill();
        fields[f.id].SetJewelId(-1);
    }

    /// <summary>
    /// Copies every field and jewel with Clone into separate backup collections, so later play does
    /// not change the snapshot through shared references.
    /// </summary>
    public void SaveStateToBackup()
    {
        fieldsBackup = new List<Field>();
        foreach (var f in fields)
        {
            fieldsBackup.Add(f.Clone());
        }
        jewelsBackup = new Dictionary<int, Jewel>();
        foreach (var j in jewels)
        {
            jewelsBackup.Add(j.Key, j.Value.Clone());
        }
    }

    /// <summary>
    /// Rebuilds fields and jewels from clones of the backup, so the live objects and the backup are
    /// never the same instances. The backup is then emptied, so calling this again without a new
    /// SaveStateToBackup leaves fields and jewels empty. fieldsIds, amulets and jewelsManagers are
    /// left as they are.
    /// </summary>
    public void ResetStateFromBackup()
    {
        fields = new List<Field>();
        foreach (var f in fieldsBackup)
        {
            fields.Add(f.Clone());
        }

        jewels = new Dictionary<int, Jewel>();
        foreach (var j in jewelsBackup)
        {
            jewels.Add(j.Key, j.Value.Clone());
        }

        fieldsBackup = new List<Field>();
        jewelsBackup = new Dictionary<int, Jewel>();
    }
    
    /// <summary>
    /// pair[0] and pair[1] are the first two fields of a straight run, with pair[0] as the scan
    /// start. At each end of the pair it looks at the gap cell just beyond it; if that cell holds a
    /// draggable jewel, the three cells a jewel could be swapped in from become candidates. These
    /// are the two cells beside the gap and the one beyond it. Example: for a pair at (3,2) and
    /// (2,2), the gap at (4,2) gives candidates (4,1), (4,3) and (5,2), and the gap at (1,2) gives
    /// (1,1), (1,3) and (0,2).
    /// </summary>
    private List<Field> CheckPairForMatch(List<Field> pair)
    {
        // result is the same list object as pair, so adding the candidate below also extends the
        // caller's list.
        List<Field> result = pair;
        Jewel j0 = GetJewelById(pair[0].JewelId());

        List<Field> availables = new List<Field>();
        Field nF = null;
        // Only one of the x tests and one of the y tests can be true for adjacent fields, so a
        // horizontal pair runs only the x blocks and a vertical pair only the y blocks.
        if (pair[0].x > pair[1].x)
        {
            nF = GetFieldByCoordinates(pair[0].x + 1, pair[0].y);
            if (nF != null && nF.exists && nF.JewelId() != -1 &&
                JewelsController.Instance.IsJewelDraggable(GetJewelById(nF.JewelId())))
            {
                availables.Add(GetFieldByCoordinates(pair[0].x + 1, pair[0].y - 1));
                availables.Add(GetFieldByCoordinates(pair[0].x + 1, pair[0].y + 1));
                availables.Add(GetFieldByCoordinates(pair[0].x + 2, pair[0].y));
            }

            nF = GetFieldByCoordinates(pair[1].x - 1, pair[1].y);
            if (nF != null && nF.exists && nF.JewelId() != -1 &&
                JewelsController.Instance.IsJewelDraggable(GetJewelById(nF.JewelId())))
            {
                availables.Add(GetFieldByCoordinates(pair[1].x - 1, pair[1].y - 1));
                availables.Add(GetFieldByCoordinates(pair[1].x - 1, pair[1].y + 1));
                availables.Add(GetFieldByCoordinates(pair[1].x - 2, pair[1].y));
            }
        }

        if (pair[0].x < pair[1].x)
        {
            nF = GetFieldByCoordinates(pair[1].x + 1, pair[1].y);
            if (nF != null && nF.exists && nF.JewelId() != -1 &&
                JewelsController.Instance.IsJewelDraggable(GetJewelById(nF.JewelId())))
            {
                availables.Add(GetFieldByCoordinates(pair[1].x + 1, pair[1].y - 1));
                availables.Add(GetFieldByCoordinates(pair[1].x + 1, pair[1].y + 1));
                availables.Add(GetFieldByCoordinates(pair[1].x + 2, pair[1].y));
            }

            nF = GetFieldByCoordinates(pair[0].x - 1, pair[0].y);
            if (nF != null && nF.exists && nF.JewelId() != -1 &&
                JewelsController.Instance.IsJewelDraggable(GetJewelById(nF.JewelId())))
            {
                availables.Add(GetFieldByCoordinates(pair[0].x - 1, pair[0].y - 1));
                availables.Add(GetFieldByCoordinates(pair[0].x - 1, pair[0].y + 1));
                availables.Add(GetFieldByCoordinates(pair[0].x - 2, pair[0].y));
            }
        }

        // Vertical runs mirror the horizontal case. The gap is directly above or below the pair's
        // end, and the candidates are beside the gap or two cells beyond the pair.
        if (pair[0].y > pair[1].y)
        {
            nF = GetFieldByCoordinates(pair[0].x, pair[0].y + 1);
            if (nF != null && nF.exists && nF.JewelId() != -1 &&
                JewelsController.Instance.IsJewelDraggable(GetJewelById(nF.JewelId())))
            {
                availables.Add(GetFieldByCoordinates(pair[0].x + 1, pair[0].y + 1));
                availables.Add(GetFieldByCoordinates(pair[0].x - 1, pair[0].y + 1));
                availables.Add(GetFieldByCoordinates(pair[0].x, pair[0].y + 2));
            }

            nF = GetFieldByCoordinates(pair[1].x, pair[1].y - 1);
            if (nF != null && nF.exists && nF.JewelId() != -1 &&
                JewelsController.Instance.IsJewelDraggable(GetJewelById(nF.JewelId())))
            {
                availables.Add(GetFieldByCoordinates(pair[1].x + 1, pair[1].y - 1));
                availables.Add(GetFieldByCoordinates(pair[1].x - 1, pair[1].y - 1));
                availables.Add(GetFieldByCoordinates(pair[1].x, pair[1].y - 2));
            }
        }

        if (pair[0].y < pair[1].y)
        {
            nF = GetFieldByCoordinates(pair[1].x, pair[1].y + 1);
            if (nF != null && nF.exists && nF.JewelId() != -1 &&
                JewelsController.Instance.IsJewelDraggable(GetJewelById(nF.JewelId())))
            {
                availables.Add(GetFieldByCoordinates(pair[1].x + 1, pair[1].y + 1));
                availables.Add(GetFieldByCoordinates(pair[1].x - 1, pair[1].y + 1));
                availables.Add(GetFieldByCoordinates(pair[1].x, pair[1].y + 2));
            }

            nF = GetFieldByCoordinates(pair[0].x, pair[0].y - 1);
            if (nF != null && nF.exists && nF.JewelId() != -1 &&
                JewelsController.Instance.IsJewelDraggable(GetJewelById(nF.JewelId())))
            {
                availables.Add(GetFieldByCoordinates(pair[0].x + 1, pair[0].y - 1));
                availables.Add(GetFieldByCoordinates(pair[0].x - 1, pair[0].y - 1));
                availables.Add(GetFieldByCoordinates(pair[0].x, pair[0].y - 2));
            }
        }

        // Finally check all fields from Available list for color 
        for (int i = 0; i < availables.Count; i++)
        {
            // Candidate slots can be null, for cells off the grid or non-existent fields; those
            // are skipped. The first standard, draggable jewel with pair[0]'s colour wins, and its
            // field is appended as the jewel to move.
            if (availables[i] != null && availables[i].JewelId() > -1)
            {
                Jewel j = GetJewelById(availables[i].JewelId());
                if (j != null && j.jManager != null && j.jewelType == JewelTypes.standart &&
                    j.visualType == j0.visualType &&
                    JewelsController.Instance.IsJewelDraggable(j))
                {
                    result.Add(availables[i]);
                    return result;
                }
            }
        }

        // If nothing found - return null
        return null;
    }

    /// <summary>
    /// From every field of the group it walks in each direction that has a neighbour in the group
    /// and keeps any straight run of at least two. The longest run wins, and among equal lengths
    /// the first one found is returned. The result is null only when no run was found.
    /// </summary>
    private List<Field> GetMatchPair(List<Field> matchFields)
    {
        List<List<Field>> tripples = new List<List<Field>>();
        int div = matchFields.Count;
        if (div > 4)
        {
            div = Mathf.RoundToInt(div * 0.50f);
            div += 1;
        }
        for (int i = 0; i < matchFields.Count; i++)
        {
            Field mainScanner = matchFields[i];
            // Find all direct neighbors for scanner in matchFields
            List<Field> neighbors = GetMatchNeighbors(mainScanner, matchFields);

            bool evenMaching = false;
            for (int j = 0; j < neighbors.Count; j++)
            {
                // Try to find match for neigbors[j] in same direction as(from) scanner.
                // One of these neighbors (less likes end of match) should produce match
                // It always will match at least the trigger jewel or more
                List<Field> matchInDirection = CheckMatchedInDirection(mainScanner, neighbors[j], matchFields);

                // A run always contains the scanner and its neighbour, so every direction tried
                // here yields a run of at least two.
                if (matchInDirection.Count >= 2)
                {
                    tripples.Add(matchInDirection);
                }
            }
        }

        if (tripples.Count == 0)
        {
            return null;
        }

        int tmax = 0;
        int maxPos = -1;
        for (int i = 0; i < tripples.Count; i++)
        {
            if (tripples[i].Count > tmax)
            {
                tmax = tripples[i].Count;
                maxPos = i;
            }
        }
        return tripples[maxPos];
    }

    // This metod should produce 5 element match in case of L-mutch with two extra elements, 
    // by attaching another one direction in the middle (from two ends - one or two matches in different directons)
    private List<Field> GetMatchValue(List<Field> matchFields)
    {
        // Walks straight runs of three or more from every group field. For each run it first tries
        // to attach a perpendicular run of three starting at the run's third field, giving an L
        // shape. Failing that, it tries the run's second field, giving a T shape. The shape stored
        // is five fields with the shared field at index 2. When no branch fits, the plain run is
        // kept. The longest candidate is returned, with the first found winning ties.
        List<List<Field>> tripples = new List<List<Field>>();
        int div = matchFields.Count;
        if (div > 4)
        {
            div = Mathf.RoundToInt(div * 0.50f);
            div += 1;
        }
        for (int i = 0; i < matchFields.Count; i++)
        {
            Field mainScanner = matchFields[i];
            // Find all direct neighbors for scanner in matchFields
            List<Field> neighbors = GetMatchNeighbors(mainScanner, matchFields);
            // evenMaching is shared by all directions of one scanner. Once a branch shape is
            // found, later directions from the same scanner still try a branch at their third
            // field, but they skip the second-field attempt and no longer add their plain run.
            bool evenMaching = false;
            for (int j = 0; j < neighbors.Count; j++)
            {
                // Try to find match for neigbors[j] in same direction as(from) scanner.
                // One of these neighbors (less likes end of match) should produce match
                // It always will match at least the trigger jewel or more
                List<Field> matchInDirection = CheckMatchedInDirection(mainScanner, neighbors[j], matchFields);

                if (matchInDirection.Count >= 3)
                {
                    // scan 6
                    Field midScanner = matchInDirection[2];
                    // Find all direct neighbors for mid element in matchFields
                    List<Field> additionalneighbors = GetMatchNeighbors(midScanner, matchFields);
                    for (int k = 0; k < additionalneighbors.Count; k++)
                    {
                        if (!matchInDirection.Contains(additionalneighbors[k]))
                        {
                            List<Field> midMatchInDirection = CheckMatchedInDirection(midScanner, additionalneighbors[k], matchFields);
                            if (midMatchInDirection.Count >= 3)
                            {
                                // Indices 1 and 2 of the branch are taken because index 0 of the
                                // branch is the shared field, which is already in the list.
                                List<Field> lockList = new List<Field>();
                                lockList.Add(matchInDirection[0]);
                                lockList.Add(matchInDirection[1]);
                                lockList.Add(matchInDirection[2]); //midScanner

                                lockList.Add(midMatchInDirection[1]);
                                lockList.Add(midMatchInDirection[2]);
                                tripples.Add(lockList);

                                evenMaching = true;
                            }
                        }
                    }

                    if (!evenMaching)
                    {
                        // T-shape trace: for the group (0,0),(1,0),(2,0),(1,1),(1,2) no branch
                        // leaves (2,0). From (1,0) the branch [(1,0),(1,1),(1,2)] is found, giving
                        // [(0,0),(2,0),(1,0),(1,1),(1,2)]. The centre is put at index 2 on
                        // purpose.
                        midScanner = matchInDirection[1];
                        // Find all direct neighbors for mid element in matchFields
                        additionalneighbors = GetMatchNeighbors(midScanner, matchFields);
                        for (int k = 0; k < additionalneighbors.Count; k++)
                        {
                            if (!matchInDirection.Contains(additionalneighbors[k]))
                            {
                                List<Field> midMatchInDirection = CheckMatchedInDirection(midScanner, additionalneighbors[k], matchFields);
                                if (midMatchInDirection.Count >= 3)
                                {
                                    List<Field> lockList = new List<Field>();
                                    lockList.Add(matchInDirection[0]);
                                    lockList.Add(matchInDirection[2]);
                                    lockList.Add(matchInDirection[1]); //midScanner

                                    lockList.Add(midMatchInDirection[1]);
                                    lockList.Add(midMatchInDirection[2]);
                                    tripples.Add(lockList);

                                    evenMaching = true;
                                }
                            }
                        }
                    }

                    if (!evenMaching)
                    {
                        tripples.Add(matchInDirection);
                    }

                }
            }
        }

        if (tripples.Count == 0)
        {
            return null;
        }

        // A plain run of three never beats a five-field shape. A straight run of five ties with a
        // branch shape, and whichever was found first wins.
        int max = 0;
        int maxPos = -1;
        for (int i = 0; i < tripples.Count; i++)
        {
            if (tripples[i].Count > max)
            {
                max = tripples[i].Count;
                maxPos = i;
            }
        }
        return tripples[maxPos];
    }

    // walk as a chess queen - direction defined by scanner & first neighbor
    // if matched in direction - put to match list
    private List<Field> CheckMatchedInDirection(Field currentField, Field nextField, List<Field> matchFields)
    {
        // The direction is the unit step from currentField to nextField. The walk continues while
        // the group contains the next field in that direction. Example: from (1,1) to (2,1) with
        // group cells (3,1) and (4,1) it returns [(1,1),(2,1),(3,1),(4,1)].
        List<Field> matched = new List<Field>();
        matched.Add(currentField);
        matched.Add(nextField);
        int xdir = nextField.x - currentField.x;
        int ydir = nextField.y - currentField.y;

        bool matchedFound = false;
        do
        {
            matchedFound = false;
            // The lookup is a linear search over matchFields, so a walk costs the length of the
            // run times the group size.
            for (int i = 0; i < matchFields.Count; i++)
            {
                if (matchFields[i].x == (nextField.x + xdir) && matchFields[i].y == (nextField.y + ydir))
                {
                    matchedFound = true;
                    nextField = matchFields[i];
                    break;
                }
            }
            if (matchedFound)
            {
                matched.Add(nextField);
            }
        } while (matchedFound);
        return matched;
    }

    // all neigbors in match fields
    private List<Field> GetMatchNeighbors(Field currentField, List<Field> matchFields)
    {
        // Returns the group members that are directly left, right, above or below currentField.
        // Diagonal cells are never included.
        List<Field> neighbors = new List<Field>();

        for (int i = 0; i < matchFields.Count; i++)
        {
            if (matchFields[i].x + 1 == currentField.x && matchFields[i].y == currentField.y)
            {
                //LEFT
                neighbors.Add(matchFields[i]);
            }
            else if (matchFields[i].x - 1 == currentField.x && matchFields[i].y == currentField.y)
            {
                //RIGHT
                neighbors.Add(matchFields[i]);
            }
            else if (matchFields[i].x == currentField.x && matchFields[i].y + 1 == currentField.y)
            {
                //TOP
                neighbors.Add(matchFields[i]);
            }
            else if (matchFields[i].x == currentField.x && matchFields[i].y - 1 == currentField.y)
            {
                //BOTTOM
                neighbors.Add(matchFields[i]);
            }
            else
            {
                //NO NEIGHBORS
            }
        }
        return neighbors;
    }

    /// <summary>
    /// Adds to the level total, shows the floating score at the given position and refreshes the
    /// counter display.
    /// </summary>
    public void AddScores(Vector3 position, int scores)
    {
        GameLevelController.Instance.levelScores += scores;
        GameLevelController.Instance.playArea.ShowScores(position, scores);
        GameLevelController.Instance.pointsCounter.SetCounter(GameLevelController.Instance.levelScores);
    }

    /// <summary>
    /// Handles one matched shape by its size. Four fields make a bomb, five or more with ends on
    /// different rows and columns make a fiery jewel, five or more in a line make a colour box, and
    /// three are simply cleared. In the special cases one field, scanned, keeps a converted jewel
    /// and the others are cleared or have a protective layer removed. Each special case also
    /// charges the weapon at scanned.
    /// </summary>
    private void KillJewelsOnFields(List<Field> matchFields, Field current, Field neighbor)
    {
        UDebug.Log("kill jewels " + matchFields.Count);
        if (matchFields == null)
        {
            UDebug.LogError("matchFields is NULL");
            return;
        }
        if (matchFields.Count < 3)
        {
            UDebug.LogError("matchFields is less than 3");
            return;
        }

        // For a four-match, the bomb goes on the swapped field current when it is part of the
        // match. It goes on neighbor when only the neighbor is part of it. With no current field,
        // matchFields[2] is used, which is the third field of the straight run.
        if (matchFields.Count == 4)
        {
            //BOMB
            if (current != null && neighbor != null)
            {
                UDebug.Log("current field = " + current.id + " | neighbor field = " + neighbor.id);
            }
            else
            {
                if (current == null)
                {
                    UDebug.LogWarning("current field is NULL");
                }

                if (neighbor == null)
                {
                    UDebug.LogWarning("neighbor field is NULL");
                }
            }

            SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_create_bomb);

            Field scanned = null;
            if (current != null)
            {
                scanned = current; // do not do this neighbor.field;
                if (!matchFields.Contains(scanned) && neighbor != null && matchFields.Contains(neighbor))
                {
                    scanned = neighbor; // do not do this neighbor.field;
                }

                if (scanned == null)
                {
                    scanned = GetFieldById(matchFields[2].id); // or 1 index 
                }
            }
            else
            {
                scanned = GetFieldById(matchFields[2].id); // or 1 index 
            }

            // The colour is read before the loop because the loop can leave scanned empty. It is
            // needed to recreate the bomb with the same colour below.
            Jewel oldJewel = GetJewelByFieldId(scanned.id);
            int visTypeFix = oldJewel.visualType;
            // else last one already replaced
            for (int i = 0; i < matchFields.Count; i++)
            {
                UDebug.Log("field id = " + matchFields[i].id);
                Jewel j = GetJewelByFieldId(matchFields[i].id);
                if (j != null && j.jManager != null)
                {
                    // Another field of the match is only cleared when JewelLayerKill did not
                    // handle it, meaning it had no lock, ice, bomb or fiery layer. It also must
                    // not be new. Such a jewel is removed from the controller's list and animated
                    // into the bomb field rather than killed in place.
                    if (j.fieldId == scanned.id)
                    {
                        UDebug.Log("JewelsController.Instance.ConvertJewelToBomb - " + j.jManager.gameObject.name);
                        JewelsController.Instance.ConvertJewelToBomb(j, matchFields);
                    }
                    else if (!JewelLayerKill(j, string.Empty,
                                 matchFields)) // not found - kill it and produce -1 in logic map
                    {
                        if (!j.isNew)
                        {
                            UDebug.Log("move to bomb");
                            JewelsController.Instance.RemoveFromJewels(j.jManager.jewelId);
                            j.jManager.MoveToBomb(scanned);
                            fields[matchFields[i].id].SetJewelId(-1);
                        }
                    }
                    else
                    {
                        UDebug.Log("field " + j.fieldId + " - one layer removed | locks = " + j.locks);
                    }
                }
                else
                {
                    UDebug.LogError("bomb creation | j OR j.jManager is NULL (field id = " + matchFields[i].id + ")");
                    fields[matchFields[i].id].SetJewelId(-1);
                }
            }

            // If the jewel on scanned is gone by now, for example taken out by a detonation during
            // the loop, a fresh jewel with the saved colour is created there and turned into the
            // bomb.
            Jewel jj = GetJewelByFieldId(scanned.id); // !!! 
            if (jj == null)
            {
                UDebug.LogWarning("bomb is killed. Have to create new jewel");
                jj = JewelsController.Instance.AddNewJewel(scanned.x, scanned.y);
                jj.visualType = visTypeFix;
                jj.fieldId = scanned.id;
                fields[scanned.id].SetJewelId(jj.jManager.jewelId);
                JewelsController.Instance.ConvertJewelToBomb(jj);
            }

            GameLevelController.Instance.playArea.weaponManager.Charge(scanned);
            AddScores(scanned.fManager.tr.localPosition, Config.score_powerGem);
        }

        else if (matchFields.Count >= 5)
        {
            int lastIndex = matchFields.Count - 1;
            // Comparing only the first and last fields decides the shape. In L and T shapes from
            // GetMatchValue these differ in both x and y, while a straight run shares one of them.
            // Example: [(0,0),(1,0),(2,0),(2,1),(2,2)] starts at (0,0) and ends at (2,2), so it
            // becomes fiery.
            if (matchFields[0].x != matchFields[lastIndex].x &&
                matchFields[0].y != matchFields[lastIndex].y) // not all on the same line
            {
                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_create_star_bomb);
                // Index 2 of an L or T shape is its corner or centre, so the fiery jewel appears
                // where the two lines meet.
                Field scanned = GetFieldById(matchFields[2].id); // or 1 index 
                Jewel oldJewel = GetJewelByFieldId(scanned.id);
                int visTypeFix = oldJewel.visualType;
                // else last one already replaced
                for (int i = 0; i < matchFields.Count; i++)
                {
                    Jewel j = GetJewelByFieldId(matchFields[i].id);
                    if (j != null && j.jManager != null)
                    {
                        if (j.fieldId == scanned.id)
                        {
                            JewelsController.Instance.ConvertJewelToFiery(j, matchFields);
                        }
                        else if (!JewelLayerKill(j, string.Empty,
                                     matchFields)) // not found - kill it and produce -1 in logic map
                        {
                            if (!j.isNew)
                            {
                                j.jManager.Kill();
                                fields[matchFields[i].id].SetJewelId(-1);
                            }
                        }
                    }
                    else
                    {
                        UDebug.LogError("fiery L | j OR j.jManager is NULL (field id = " + matchFields[i].id + ")");
                        fields[matchFields[i].id].SetJewelId(-1);
                    }
                }

                Jewel jj = GetJewelByFieldId(scanned.id); // !!!
                if (jj == null)
                {
                    jj = JewelsController.Instance.AddNewJewel(scanned.x, scanned.y);
                    jj.visualType = visTypeFix;
                    jj.fieldId = scanned.id;
                    fields[scanned.id].SetJewelId(jj.jManager.jewelId);
                    JewelsController.Instance.ConvertJewelToFiery(jj);
                }

                AddScores(scanned.fManager.tr.localPosition, Config.score_starGem);

                GameLevelController.Instance.playArea.weaponManager.Charge(scanned);
            }
            else
            {
                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_create_hypercube);
                // For a straight run of five, index 2 is the middle field. A run of six or more
                // also ends up here and gets one colour box at its third field.
                Field scanned = GetFieldById(matchFields[2].id); // or 1 index 
                // else last one already replaced
                for (int i = 0; i < matchFields.Count; i++)
                {
                    Jewel j = GetJewelByFieldId(matchFields[i].id);
                    if (j != null && j.jManager != null)
                    {
                        if (j.fieldId == scanned.id)
                        {
                            JewelsController.Instance.ConvertJewelToColorbox(j, matchFields);
                        }
                        else if (!JewelLayerKill(j, string.Empty,
                                     matchFields)) // not found - kill it and produce -1 in logic map
                        {
                            if (!j.isNew)
                            {
                                j.jManager.Kill();
                                fields[matchFields[i].id].SetJewelId(-1);
                            }
                        }
                    }
                    else
                    {
                        UDebug.LogError("colorbox | j OR j.jManager is NULL (field id = " + matchFields[i].id + ")");
                        fields[matchFields[i].id].SetJewelId(-1);
                    }
                }

                AddScores(scanned.fManager.tr.localPosition, Config.score_hiperGem);

                Jewel jj = GetJewelByFieldId(scanned.id); // !!!
                if (jj == null)
                {
                    jj = JewelsController.Instance.AddNewJewel(scanned.x, scanned.y);
                    jj.fieldId = scanned.id;
                    fields[scanned.id].SetJewelId(jj.jManager.jewelId);
                    JewelsController.Instance.ConvertJewelToColorbox(jj);
                }

                GameLevelController.Instance.playArea.weaponManager.Charge(scanned);
            }
        }
        else
        {
            // kill 3
            AddScores(matchFields[1].fManager.tr.localPosition, Config.score_threeGems);
            // A three-match does not go through JewelLayerKill. A lock or ice is removed directly,
            // and every other jewel that is not new is killed and its field emptied.
            for (int i = 0; i < matchFields.Count; i++)
            {
                Jewel j = GetJewelByFieldId(matchFields[i].id);
                if (j != null && j.jManager != null)
                {
                    if (j.locks > 0)
                    {
                        j.jManager.Unlock();
                    }
                    else if (j.frozen)
                    {
                        j.jManager.Unfroze();
                    }
                    else if (!j.isNew)
                    {
                        j.jManager.Kill();
                        fields[matchFields[i].id].SetJewelId(-1);
                    }
                }
                else
                {
                    UDebug.LogError("regular kill | j OR j.jManager is NULL (field id = " + matchFields[i].id + ")");
                    fields[matchFields[i].id].SetJewelId(-1);
                }
            }
        }
    }

    /*
     * 1) jewel.locks -> byUnlock
     * 2) jewel.frozen -> byUnfroze
     * 3) jewel.bomb -> byBomb - call KillJewelsOndFields does not work
     * 4) j.fiery -> byFiery
     */
    public bool JewelLayerKill(Jewel jewel, string effect = "", List<Field> doNotAffectFields = null)
    {
        // Layers are peeled in a fixed order: a lock, then ice, then a bomb or fiery charge. Only
        // the first one that applies is handled. Returns true when a layer was handled, which
        // tells the caller not to clear the jewel itself.
        UDebug.Log("field " + jewel.fieldId + " - locks = " + jewel.locks);
        if (jewel != null && jewel.jManager != null)
        {
            if (jewel.locks > 0)
            {
                DoKillEffectOnly(jewel, effect);
                jewel.jManager.Unlock();
                return true;
            }
            else if (jewel.frozen)
            {
                DoKillEffectOnly(jewel, effect);
                jewel.jManager.Unfroze();
                return true;
            }
            else if (jewel.bomb && !jewel.isNew)
            {
                // Bombs and fiery jewels detonate through Kill, with doNotAffectFields passed on
                // so the detonation can leave the current match alone. New ones are skipped so a
                // freshly made special is not set off straight away.
                DoKillEffectOnly(jewel, effect);
                jewel.jManager.Kill(doNotAffectFields);
                fields[jewel.fieldId].SetJewelId(-1);
                return true;
            }
            else if (jewel.fiery && !jewel.isNew)
            {
                DoKillEffectOnly(jewel, effect);
                jewel.jManager.Kill(doNotAffectFields);
                fields[jewel.fieldId].SetJewelId(-1);
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Only the "bycolorbox" effect does anything. An empty string returns at once, and the calls
    /// within this class pass string.Empty.
    /// </summary>
    private void DoKillEffectOnly(Jewel jewel, string effect)
    {
        if (string.IsNullOrEmpty(effect))
        {
            return;
        }

        if (jewel != null && jewel.jManager != null && effect.Equals("bycolorbox"))
        {
            jewel.jManager.ColorBoxEffect();
        }
    }
    
    /* This method put a pair of colored gems into already made match to avoid it
     */
    private void FixJewelsOnFields(List<Field> matchFields)
    {
        if (matchFields == null)
        {
            UDebug.LogError("matchFields is NULL");
            return;
        }
        if (matchFields.Count < 3)
        {
            UDebug.LogError("matchFields is less than 3");
            return;
        }

        // The first field of the run keeps its colour, while the second and third each get a
        // random colour that differs from their own old one. Example: a red run of three ends as
        // red plus two non-red jewels, which can still match other neighbours.
        Jewel j = GetJewelByFieldId(matchFields[1].id);
        int oldColor = j.visualType;
        int newColor = -1;
        do
        {
            newColor = Jewel.GetColor(GameLevelController.Instance.gems);
        } while (newColor == oldColor);

        j.visualType = newColor;

        j = GetJewelByFieldId(matchFields[2].id);
        oldColor = j.visualType;
        newColor = -1;
        do
        {
            newColor = Jewel.GetColor(GameLevelController.Instance.gems);
        } while (newColor == oldColor);

        j.visualType = newColor;
    }

    /// <summary>
    /// Returns null for an empty field, an amulet, a colour box, a new or used jewel, or any jewel
    /// that is not a plain non-fiery standard one. Otherwise it returns the connected same-coloured
    /// group, starting field included.
    /// </summary>
    private List<Field> GetFieldsByJewelAffected(int fieldId)
    {
        Jewel curJewel = GetJewelByFieldId(fieldId);
        if (curJewel == null)
        {
            return null;
        }

        if (curJewel.jewelType == JewelTypes.amulet || curJewel.jewelType == JewelTypes.colorbox)
        {
            return null;
        }

        if (curJewel.isNew || curJewel.isUsed)
        {
            return null;
        }

        List<Field> neigbors = null;
        if (curJewel.jewelType == JewelTypes.standart && !curJewel.fiery)
        {
            neigbors = FindNeigborsByType(fieldId, curJewel.visualType);
        }

        return neigbors;
    }

    /// <summary>
    /// A breadth-first flood fill over the four direct neighbours returned by GetAllowedNeigbors.
    /// Only fields whose jewel is standard and of the given colour are added and expanded. Jewels
    /// that are missing, used or new stop the spread at that field.
    /// </summary>
    private List<Field> FindNeigborsByType(int fieldId, int visualType)
    {
        List<Field> result = new List<Field>();
        Queue<int> q = new Queue<int>();
        List<int> scannedFields = new List<int>();
        q.Enqueue(fieldId);
        do
        {
            int curField = q.Dequeue();
            
            // A field can be queued several times by different neighbours, so a field already
            // scanned is skipped when it is dequeued.
            if (scannedFields.Contains(curField))
            {
                continue;
            }
            
            Jewel curJewel = GetJewelByFieldId(curField);
            if (curJewel == null)
            {
                continue;
            }
            if (curJewel.isUsed)
            {
                continue;
            }
            
            if (curJewel.isNew)
            {
                continue;
            }

            if (curJewel.jewelType == JewelTypes.standart  && curJewel.visualType == visualType)
            {
                Field scanedField = null;
                
                scanedField = fields[curField];
                result.Add(scanedField);
                List<int> neigbors = GetAllowedNeigbors(scanedField);
                if (neigbors.Count > 0)
                {
                    for (int i = 0; i < neigbors.Count; i++)
                    {
                        q.Enqueue(neigbors[i]);
                    }
                }
            }

            // Non-matching fields are also marked as scanned, so each field is judged at most once
            // per fill.
            scannedFields.Add(curField);
        } while (q.Count > 0);

        return result;
    }

    /// <summary>
    /// Returns the ids of the fields directly above, below, left and right (in that order) that
    /// exist and either hold a jewel or are blocked. Blocked fields pass this test, but the flood
    /// fill drops them because they have no jewel.
    /// </summary>
    public List<int> GetAllowedNeigbors(Field field)
    {
        List<int> result = new List<int>();
        int x = field.x;
        int y = field.y;
        
        // top
        Field scanned = GetFieldByCoordinates(x, y-1);
        if (scanned != null && scanned.exists)
        {
            if (scanned.JewelId() >= 0 || scanned.blocked)
            {
                result.Add(scanned.id);
            }
        }

        // bottom
        scanned = GetFieldByCoordinates(x, y+1);
        if (scanned != null && scanned.exists)
        {
            if (scanned.JewelId() >= 0 || scanned.blocked)
            {
                result.Add(scanned.id);
            }
        }
        
        // left
        scanned = GetFieldByCoordinates(x-1, y);
        if (scanned != null && scanned.exists)
        {
            if (scanned.JewelId() >= 0 || scanned.blocked)
            {
                result.Add(scanned.id);
            }
        }
        
        // right
        scanned = GetFieldByCoordinates(x+1, y);
        if (scanned != null && scanned.exists)
        {
            if (scanned.JewelId() >= 0 || scanned.blocked)
            {
                result.Add(scanned.id);
            }
        }
            
        return result;
    }

    /// <summary>
    /// Returns the ids of all eight surrounding fields that exist and hold a jewel. Unlike
    /// GetAllowedNeigbors, a blocked field without a jewel is not included.
    /// </summary>
    public List<int> GetAllowedNeigborsBomb(Field field)
    {
        List<int> result = new List<int>();
        int x = field.x;
        int y = field.y;
        
        // top
        Field scanned = GetFieldByCoordinates(x, y-1);
        if (scanned != null && scanned.exists && scanned.JewelId() >= 0)
        {
            result.Add(scanned.id);
        }

        // top right
        scanned = GetFieldByCoordinates(x+1, y-1);
        if (scanned != null && scanned.exists && scanned.JewelId() >= 0)
        {
            result.Add(scanned.id);
        }
        
        // top left
        scanned = GetFieldByCoordinates(x-1, y-1);
        if (scanned != null && scanned.exists && scanned.JewelId() >= 0)
        {
            result.Add(scanned.id);
        }
        
        // bottom
        scanned = GetFieldByCoordinates(x, y+1);
        if (scanned != null && scanned.exists && scanned.JewelId() >= 0)
        {
            result.Add(scanned.id);
        }

        // bottom right
        scanned = GetFieldByCoordinates(x+1, y+1);
        if (scanned != null && scanned.exists && scanned.JewelId() >= 0)
        {
            result.Add(scanned.id);
        }
        
        // bottom left
        scanned = GetFieldByCoordinates(x-1, y+1);
        if (scanned != null && scanned.exists && scanned.JewelId() >= 0)
        {
            result.Add(scanned.id);
        }
        
        // left
        scanned = GetFieldByCoordinates(x-1, y);
        if (scanned != null && scanned.exists && scanned.JewelId() >= 0)
        {
            result.Add(scanned.id);
        }
        
        // right
        scanned = GetFieldByCoordinates(x+1, y);
        if (scanned != null && scanned.exists && scanned.JewelId() >= 0)
        {
            result.Add(scanned.id);
        }
        
        return result;
    }

    /// <summary>
    /// Opens each side of the field toward a neighbour that had a jewel or was blocked when the map
    /// was parsed. Example: a field at (0,0) with such neighbours at (1,0) and (0,1) gets openRight
    /// and openBottom. A field with no such neighbour is logged and keeps all sides closed.
    /// </summary>
    private void InitFieldBorders(int fieldId)
    {
        List<int> afs = GetAllowedNeigbors(fields[fieldId]);
        if (afs == null || afs.Count < 1)
        {
            Debug.LogError("[LevelMap] [InitFieldBorders] Error in level map format. fieldId [" + fieldId +
                           "] does not have allowed neighbors.");
            return;
        }
        // Four such neighbours can only be one on every side, so all four flags are set without
        // checking positions.
        if (afs.Count == 4)
        {
            fields[fieldId].openTop = true;
            fields[fieldId].openBottom = true;
            fields[fieldId].openLeft = true;
            fields[fieldId].openRight = true;
            return;
        }

        for (int i = 0; i < afs.Count; i++)
        {
            if (fields[afs[i]].x > fields[fieldId].x)
            {
                fields[fieldId].openRight = true;
            }

            if (fields[afs[i]].x < fields[fieldId].x)
            {
                fields[fieldId].openLeft = true;
            }

            if (fields[afs[i]].y > fields[fieldId].y)
            {
                fields[fieldId].openBottom = true;
            }

            if (fields[afs[i]].y < fields[fieldId].y)
            {
                fields[fieldId].openTop = true;
            }
        }
    }

    #endregion
}
